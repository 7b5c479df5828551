using System;

internal class Global
{
    /// <summary>
    /// Shared constants for assembly metadata; each is a compile-time literal.
    /// </summary>
    public const string Version = "4.8.5.11";

    public const string Company = "welvitec, Inc.";

    public const string Copyright = "Copyright © welvitec, Inc. 2012";

    public const string Trademark = "welvitec, Inc.";
}
