/*
 * Expands one anchor into a list of repeated entries: the given instance comes first, followed by
 * copies whose Count is reset to zero.
 */
using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental.FreewareVersionNotices;

public static class AnchorTextExtensions
{
    private static AnchorText Clone(this AnchorText model)
    {
        return new AnchorText()
        {
            Text = model.Text,
            NoFollow = model.NoFollow,
            // Reset count here!
            Count=0,
            Url = model.Url
        };
    }
    public static IEnumerable<AnchorText> Repeat(this AnchorText model, int count)
    {
        // The first element is the original object, so it keeps its Count. A count of 3 gives the
        // original plus two clones, and a count of 1 or less gives just the original.
        List<AnchorText> list = new List<AnchorText> { model };
        for (int i = 1; i < count; i++)
        {
            list.Add(model.Clone());
        }

        return list;
    }
}
