/*
 * Parses left/right padding text into a model. The text is lowercased, split on semicolons and
 * whitespace, and each part is normalized to number-plus-unit by the four-side helper. Unreadable
 * parts are dropped and at most two are kept.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.Padding4;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.Padding2Lr;

/// <summary>
/// Parses left/right padding text, using the four-side helper for normalization.
/// </summary>
public static class Padding2LrSelectHelper
{
    public static Padding2LrSelectModel ParseSingle(string raw)
    {
        var result = new Padding2LrSelectModel();

        if (!string.IsNullOrWhiteSpace(raw))
        {
            raw = raw.Trim().ToLowerInvariant().Trim(';');

            // Parts that cannot be read normalize to empty and are filtered out before Take, so
            // "abc 4px 6px" keeps 4px and 6px.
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
                switch (splut.Count)
                {
                    // A lone value such as "10" becomes 10 with the default unit on both sides.
                    case 1:
                        result.PaddingRight = splut[0];
                        result.PaddingLeft = splut[0];

                        break;

                    // With two values, the first is left and the second is right.
                    case 2:
                        result.PaddingRight = splut[1];
                        result.PaddingLeft = splut[0];

                        break;
                }
            }
        }

        // For blank or wholly unreadable input, the new model is returned with no side assigned.
        return result;
    }
}
