namespace NorvoFen.RuntimeBase.Configuration;

/// <summary>
/// Callers must handle a null path, meaning no external configuration file.
/// </summary>
public interface IConfigurationFilePathProvider
{
    /// <summary>
    /// <para>May be null.</para>
    /// </summary>
    System.IO.FileInfo? ExternalConfigurationFilePath { get; }
}
