using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;

namespace NorvoFen.AppVersion;

/// <summary>
/// Version accessor methods.
/// </summary>
/// <remarks>
/// <para>
/// The version is always retrieved from the .NET assembly of <c>NorvoFen.AppVersion</c>. When creating a console
/// application, make sure to set the project file's <c>&lt;Version&gt;&lt;/Version&gt;</c> value correctly. When
/// creating a Windows desktop application using <c>&lt;UseWindowsForms&gt;</c> or <c>&lt;UseWPF&gt;</c> in the
/// project file, make sure to `AssemblyInfo.cs` project file setting <c>&lt;Version&gt;&lt;/Version&gt;</c> value
/// correctly.
/// </para>
/// <para>
/// The version matches the project file <c>&lt;Version&gt;&lt;/Version&gt;</c> value or is the automatically (by
/// Visual Studio .NET) generated value. For the effective assembly version lookup when the runtime is loading the
/// assembly, use the <see cref="Version"/> method. The <see cref="VersionIntelligent"/> method will return only the
/// semantic version and remove the last <c>.0</c> revision (using <see cref="Version.ToString(int)"/>).
/// </para>
/// <para>
/// The file version (as opposed to the assembly version) matches the project file <c>&lt;Version&gt;&lt;/Version&gt;</c>
/// value or is the automatically (by Visual Studio .NET) generated value. The file version can be individually
/// overwritten.
/// </para>
/// </remarks>
[ExcludeFromCodeCoverage]
public static class AppVersionInfo
{
    /// <summary>
    /// Gets the .NET assembly version value (matches the project file <c>&lt;Version&gt;&lt;/Version&gt;</c> value or is the
    /// automatically (by Visual Studio .NET) generated value).
    /// </summary>
    /// <value>Assembly version</value>
    /// <remarks>The effective assembly version lookup when the runtime is loading the assembly.</remarks>
    public static Version Version => typeof(AppVersionInfo).Assembly.GetName().Version ?? new Version();

    /// <summary>
    /// Gets the semantic version value without the revision and without trailing <c>.0</c> parts.
    /// </summary>
    /// <value>Semantic version</value>
    /// <remarks>See <see cref="Version.ToString(int)"/> for more information.</remarks>
    public static string VersionIntelligent
    {
        get
        {
            // Takes three parts and drops the revision. Version.ToString(3) throws when the
            // version has fewer than three defined parts, e.g. one built from "1.2". The fallback
            // new Version() gives "0.0", so it would throw here too.
            string version = Version.ToString(3);

            // Strips zero parts from the end only, so "1.0.0" becomes "1" and "2.1.0" becomes
            // "2.1", while "1.0.3" stays as it is. An all-zero version reduces to "0" because "0"
            // has no ".0" suffix, which ends the loop.
            while (version.EndsWith(".0"))
                version = version[..^".0".Length];

            return version;
        }
    }

    /// <summary>
    /// Gets the file version value (i.e. normally matches the project file <c>&lt;Version&gt;&lt;/Version&gt;</c> value or
    /// is the automatically (by Visual Studio .NET) generated value).
    /// </summary>
    /// <value>File version</value>
    /// <remarks>The file version (this method) can be individually overwritten.</remarks>
    public static Version FileVersion
    {
        get
        {
            // Assembly.Location is an empty string when the assembly is not loaded from a file,
            // such as in a single-file app, so this lookup relies on it being loaded from disk.
            FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(typeof(AppVersionInfo).Assembly.Location);

            // Version(string) throws when the file version string is not two to four dot-separated
            // integers. A file version with extra text, such as "1.2.3-beta", fails here instead
            // of falling back to 0.0.
            return fileVersionInfo.FileVersion is not null
                ? new Version(fileVersionInfo.FileVersion)
                : new Version();
        }
    }

    /// <summary>
    /// Gets the location of the .NET <c>NorvoFen.AppVersion</c> assembly.
    /// </summary>
    /// <value>Location of the .NET <c>NorvoFen.AppVersion</c> assembly.</value>
    public static string Location => typeof(AppVersionInfo).Assembly.Location;
}
