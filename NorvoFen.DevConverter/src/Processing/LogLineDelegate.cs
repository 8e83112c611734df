namespace NorvoFen.DevConverter.Processing;

/// <summary>
/// Writes one line of the conversion log; the text is a format string for the arguments, null for a blank line.
/// </summary>
internal delegate void LogLineDelegate(string text, object[] args);
