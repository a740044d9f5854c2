/*
 * Holds compile-time string constants: product identity strings and several dotted four-part
 * version numbers, one static class per component, each paired with a Suffix or, for BuildSource,
 * a Branch name. Nothing here runs; code reads the values by class name.
 */
namespace BrivaTia
{
    using System;

    /// <summary>
    /// Being const, every value is copied into each use at compile time, so a change takes effect
    /// only in code that is rebuilt.
    /// </summary>
    internal static class ProductStrings
    {
        internal const string Version = "v2";
        internal const string Vendor = "SylaNor";
        internal const string Product = "Sequenza";
        internal const string Identifier = "WelriZo-v2";
        internal const string Copyright = "Copyright (c) SylaNor";
    }
    internal static class VersionInfo
    {
        internal const string Version = "2.0.2.128";
        internal const string Suffix = "";
    }
    internal static class BuildInfo
    {
        internal const string Version = "1.3.2.34";
        internal const string Suffix = "";
    }
    internal static class BuildInfo2
    {
        internal const string Version = "3.1.3.29";
        internal const string Suffix = "";
    }
    internal static class RuntimeInfo
    {
        internal const string Version = "1.10.4.84";
        internal const string Suffix = "";
    }
    internal static class AppInfo
    {
        internal const string Version = "1.2.2.20";
        internal const string Suffix = "";
    }
    internal static class ModuleInfo
    {
        internal const string Version = "1.2.1.109";
        internal const string Suffix = "";
    }
    internal static class BuildSource
    {
        internal const string Version = "0.0.0.0";
        internal const string Branch = "TrunkBuild";
    }
    internal static class ToolInfo
    {
        internal const string Version = "0.7.4.16";
        internal const string Suffix = "";
    }
}
