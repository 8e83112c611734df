namespace NorvoFen.LegacyRuntimeBase.Sys
{
  /// <summary>
  /// Represents GetValidFileOrFolderName method parameters.
  /// </summary>
  public class ValidFileOrFolderNameParameters
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ValidFileOrFolderNameParameters"/> class.
    /// </summary>
    public ValidFileOrFolderNameParameters()
    {
      // Defaults: no extra characters are allowed, and rewriting, end trimming and lower-casing
      // are all enabled. The empty array, rather than null, lets consumers enumerate
      // AdditionalValidChars without a null check.
      AdditionalValidChars = new char[0];
      AllowRewrite = true;
      AllowEndTrim = true;
      ForceLowerCase = true;
    }

    /// <summary>
    /// Gets or sets the additional chars that are allowed to be present in the file name and that are not available in System.IO.Path.GetInvalidFileNameChars().
    /// </summary>
    /// <value>The additional valid chars.</value>
    public char[] AdditionalValidChars { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the file or folder name is allowed to be reformatted to fit one's requirements.
    /// </summary>
    /// <value><c>true</c> if [allow rewrite]; otherwise, <c>false</c>.</value>
    public bool AllowRewrite { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether it is acceptable to trim whitespace from the end of the file or folder name. Enables avoidance of System.IO.PathTooLongException.
    /// </summary>
    /// <value><c>true</c> if [allow end trim]; otherwise, <c>false</c>.</value>
    public bool AllowEndTrim { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether the file or folder name is forced to lower case.
    /// </summary>
    /// <value><c>true</c> if [force to lower case]; otherwise, <c>false</c>.</value>
    public bool ForceLowerCase { get; set; }
  }
}
