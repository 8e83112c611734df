/*
 * Parses typed top/bottom padding text into a Padding2TbSelectModel, reusing the splitting and
 * number-and-unit normalization of Padding4SelectHelper.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.Padding4;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.Padding2Tb;

public static class Padding2TbSelectHelper
{
    public static Padding2TbSelectModel ParseSingle(string raw)
    {
        var result = new Padding2TbSelectModel();

        if (!string.IsNullOrWhiteSpace(raw))
        {
            raw = raw.Trim().ToLowerInvariant().Trim(';');

            // Tokens are split on semicolons and whitespace, normalized, and dropped when they
            // normalize to empty, so an unreadable token does not take a slot; only the first two
            // survivors are kept. Blank input, or input with no valid token, returns a model whose
            // sides are still null.
            var splut = raw.Split(new[]
                                  {
                                      ';',
                                      '\r',
                                      '\n',
                                      '\t',
                                      ' '
                                  }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim())
                                  .Select(Padding4SelectHelper.Normalize)
                                  .Where(x => !string.IsNullOrEmpty(x)).Take(2).ToList();
            if (splut.Any())
            {
                // A single value applies to both top and bottom; two values give top then bottom.
                if (splut.Count == 1)
                {
                    result.PaddingTop = splut[0];
                    result.PaddingBottom = splut[0];
                }
                else
                {
                    result.PaddingTop = splut[0];
                    result.PaddingBottom = splut[1];
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Delegates unchanged to Padding4SelectHelper.Split, so blank input returns null.
    /// </summary>
    public static Tuple<decimal?, string> Split(string valueAndPossiblyUnit)
    {
        return Padding4SelectHelper.Split(valueAndPossiblyUnit);
    }
}
