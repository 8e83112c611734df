/*
 * Derives summary answers and a report text from an upgrade result. The checks read the result's
 * exception lists and the typed entries in ErrorsAndWarnings. MakeFullText writes each non-empty
 * group as its own section in a fixed order.
 */
using System;
using System.Linq;
using System.Text;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools;
using MoreLinq;





namespace NorvoFen.RuntimeBusinessLogic.Upgrading.WebProject
{
  public static class WebProjectUpgradePerformResultExtensions
  {
    public static bool HasValidationErrors(this WebProjectUpgradePerformResult result)
    {
      // A null result or null list gives null > 0, which is false, so both count as no validation
      // errors.
      return result?.IgnoredValidationExceptions?.Count > 0;
    }

    public static bool HasEndUserInfosOnly(this WebProjectUpgradePerformResult result)
    {
      // True only when end-user text is present and there are no warnings, errors or ignored
      // validation exceptions; the Exceptions list plays no part.
      bool res =
        !String.IsNullOrWhiteSpace(result.EndUserInfos) &&
        !result.HasWarnings &&
        result?.HasErrors == false &&
        !(result?.IgnoredValidationExceptions?.Count > 0);

      return res;
    }

    public static bool DidSucceed(this WebProjectUpgradePerformResult result, Exception additionalExceptionToCheck = null)
    {
      // An extra exception from the caller, or a missing result, means failure before the result
      // is inspected.
      if (additionalExceptionToCheck != null || result == null)
      {
        return false;
      }

      // Success needs no exceptions, errors or warnings; info entries and ignored validation
      // exceptions do not affect it.
      var success =
        !(result.Exceptions?.Count > 0) &&
        result?.HasErrors == false &&
        result?.HasWarnings == false;

      return success;
    }


    public static string MakeFullText(this WebProjectUpgradePerformResult result)
    {
      // Sections go infos, warnings, errors, exceptions, then ignored validation exceptions. Each
      // opens with two blank lines, a rule and a heading, and every entry is followed by a blank
      // line.
      var sb = new StringBuilder();

      if (result.HasInfos)
      {
        sb.AppendLine();
        sb.AppendLine();
        sb.AppendLine("===============");
        sb.AppendLine("Informationen:");
        sb.AppendLine();
        result
          .ErrorsAndWarnings
          .Where(r => r.Type == WebProjectUpgradeResultEntryType.Info)
          .ForEach(
            i =>
            {
              sb.AppendLine(i.Text);
              sb.AppendLine();
            });
      }

      if (result.HasWarnings)
      {
        sb.AppendLine();
        sb.AppendLine();
        sb.AppendLine("===============");
        sb.AppendLine("Warnungen:");
        sb.AppendLine();
        result
          .ErrorsAndWarnings
          .Where(r => r.Type == WebProjectUpgradeResultEntryType.Warning)
          .ForEach(
            i =>
            {
              sb.AppendLine(i.Text);
              sb.AppendLine();
            });
      }

      if (result.HasErrors)
      {
        sb.AppendLine();
        sb.AppendLine();
        sb.AppendLine("===============");
        sb.AppendLine("Fehler:");
        sb.AppendLine();
        result
          .ErrorsAndWarnings
          .Where(r => r.Type == WebProjectUpgradeResultEntryType.Error)
          .ForEach(
            i =>
            {
              sb.AppendLine(i.Text);
              sb.AppendLine();
            });
      }



      if (result.Exceptions?.Count > 0)
      {
        sb.AppendLine();
        sb.AppendLine();
        sb.AppendLine("===============");
        sb.AppendLine("Ausnahmen:");
        sb.AppendLine();
        result.Exceptions
          .ForEach(i =>
          {
            // Exceptions are written through Logger.MakeTraceMessage rather than as their plain
            // message.
            sb.AppendLine(Logger.MakeTraceMessage(i));
            sb.AppendLine();
          });
      }

      if (result.IgnoredValidationExceptions?.Count > 0)
      {
        sb.AppendLine();
        sb.AppendLine();
        sb.AppendLine("===============");
        sb.AppendLine("Ignorierte Validierung-Ausnahmen:");
        sb.AppendLine();
        result.IgnoredValidationExceptions
          .ForEach(i =>
          {
            sb.AppendLine(Logger.MakeTraceMessage(i));
            sb.AppendLine();
          });
      }

      // Trim drops the first section's leading blank lines and the trailing one, so a result with
      // nothing to report gives an empty string.
      return sb.ToString().Trim();
    }
  }
}
