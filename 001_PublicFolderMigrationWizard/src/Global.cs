using System;
using welvitec.Core.Diagnostics;

internal class Global
{
    /// <summary>
    /// Build identity strings shared by the assembly; these are compile-time constants, so
    /// referencing assemblies embed their values.
    /// </summary>
    public const String Version = "4.8.5.11";
    public const String Company = "welvitec, Inc.";
    public const String Copyright = "Copyright © welvitec, Inc. 2012";
    public const String Trademark = "welvitec, Inc.";
}
