/*
 * Renders a WaitFinishedInfo as four text lines for logging, each starting with the prefix
 * followed by a space. A null info gives empty values instead of throwing, and a null prefix
 * becomes empty.
 */
using System;
using System.Text;

namespace NorvoFen.RuntimeBase.ThreadPooling
{
  public static class WaitFinishedInfoExtensions
  {
    public static string Dump(this WaitFinishedInfo waitInfo, string linePrefix = null!)
    {
      if (linePrefix is null)
      {
        linePrefix = String.Empty;
      }

      var sb = new StringBuilder();
      sb.AppendLine($"{linePrefix} {nameof(WaitFinishedInfo.WaitMode)} = „{waitInfo?.WaitMode}“.");
      sb.AppendLine($"{linePrefix} {nameof(WaitFinishedInfo.Cancel)} = „{waitInfo?.Cancel}“.");
      sb.AppendLine($"{linePrefix} {nameof(WaitFinishedInfo.WaitLoopDelay)} = „{waitInfo?.WaitLoopDelay}“.");
      // Names are joined with ', ' between them, so A and B become „A', 'B“.
      sb.AppendLine($"{linePrefix} {nameof(WaitFinishedInfo.GroupNames)} = „{string.Join("', '", waitInfo?.GroupNames ?? Array.Empty<string>())}“.");

      return sb.ToString();
    }
  }
}
