namespace NorvoFen.RuntimeBase.Files;

using Properties;

/// <summary>
/// A special file read exception.
/// </summary>
[Serializable]
public class ProducerFileReadException : System.IO.IOException
{
    /// <summary>
    /// Constructor.
    /// </summary>
    public ProducerFileReadException(string message, string filePath, string diagnostics, Exception innerException = null) : base(message, innerException)
    {
        // FilePath and Diagnostics are stored through Data, so reading them back returns null if a
        // non-string value was put there.
        FilePath = filePath;
        Diagnostics = diagnostics;
    }

    /// <summary>
    /// Gets or sets the FilePath to a string.
    /// </summary>
    public string FilePath
    {
        // The values live in Exception.Data, so they travel with the exception and show up
        // wherever Data is logged.
        get => Data["_filePath"] as string;
        private set => Data["_filePath"] = value;
    }

    /// <summary>
    /// Gets or sets the Diagnostics to a string.
    /// </summary>
    public string Diagnostics
    {
        get => Data["_diagnostics"] as string;
        private set => Data["_diagnostics"] = value;
    }
}
