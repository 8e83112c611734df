using System;

namespace NorvoFen.LegacyRuntimeBase.App
{
  /// <summary>
  /// Emitted if a method argument fails to pass validation.
  /// </summary>
  public class ValidationException : Exception
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ValidationException"/> class.
    /// </summary>
    public ValidationException()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ValidationException"/> class.
    /// </summary>
    /// <param name="message">The message.</param>
    public ValidationException(string message) : base(makeSingleDotEnd(message))
    {
    }

    /// <summary>
    /// Makes the single dot end (replaces two dots with a single one, if exists).
    /// </summary>
    /// <param name="message">The message.</param>
    /// <returns>Message whose trailing double dot is reduced to a single one.</returns>
    private static string makeSingleDotEnd(string message)
    {
      // Null and empty messages pass through unchanged.
      if (string.IsNullOrEmpty(message))
      {
        return message;
      }

      if (!message.EndsWith(".."))
      {
        return message;
      }

      // Only one trailing dot is removed, so "Done.." becomes "Done." and "Done..." becomes
      // "Done..".
      return message.Substring(0, message.Length - 1);
    }
  }
}
