using System;

/// <summary>
/// General information about the product.
/// </summary>
internal class Global
{
    /// <summary>
    /// These constants are compiled into every caller, so changing them needs a rebuild of all
    /// users, not just this assembly.
    /// </summary>
    public const string Version = "4.8.5.11";
    public const string Company = "welvitec, Inc.";
    public const string Copyright = "Copyright © welvitec, Inc. 2012";
    public const string Trademark = "welvitec, Inc.";
}
