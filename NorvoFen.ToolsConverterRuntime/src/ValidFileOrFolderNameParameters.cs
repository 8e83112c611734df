namespace NorvoFen.ToolsConverterRuntime.Tools
{
  /// <summary/>
  public class ValidFileOrFolderNameParameters
  {
    /// <summary/>
    public char[] AdditionalValidChars { get; set; } = new char[0];

    /// <summary/>
    public bool AllowRewrite { get; set; } = true;

    /// <summary/>
    public bool AllowEndTrim { get; set; } = true;

    /// <summary/>
    public bool ForceLowerCase { get; set; } = true;
  }
}
