/*
 * Checks, compares, copies and combines the two sides of a Padding2TbSelectModel. Values are
 * cleaned with Padding4SelectHelper.Normalize, and TrimAll, IsAllSame and IsEqualTo write the
 * normalized values back into the models they are given.
 */
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.Padding4;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.Padding2Tb;

public static class Padding2TbSelectModelExtensions
{
    /// <summary>
    /// Only a null model counts as empty; a model with two blank sides is not, so MergeModel still
    /// writes it.
    /// </summary>
    public static bool IsEmpty(this Padding2TbSelectModel model)
    {
        return model == null;
    }

    public static bool HasTopValue(this Padding2TbSelectModel model)
    {
        return model != null && !string.IsNullOrWhiteSpace(model.PaddingTop);
    }

    public static bool HasBottomValue(this Padding2TbSelectModel model)
    {
        return model != null && !string.IsNullOrWhiteSpace(model.PaddingBottom);
    }

    public static bool IsAllSame(this Padding2TbSelectModel model)
    {
        if (model == null)
        {
            return true;
        }

        // After normalizing, values differing only in case or surrounding spaces compare equal,
        // and null sides become empty strings, so two blank sides count as the same.
        model.TrimAll();

        return  model.PaddingTop == model.PaddingBottom;
    }

    public static Padding2TbSelectModel Clone(this Padding2TbSelectModel model)
    { 
        return model == null ? null :
       new Padding2TbSelectModel
       {
           PaddingTop = model.PaddingTop,
           PaddingBottom = model.PaddingBottom
       };
    }

    public static bool IsEqualTo(this Padding2TbSelectModel model, Padding2TbSelectModel other)
    {
        if (model == null && other == null)
        {
            return true;
        }

        if (model == null || other == null)
        {
            return false;
        }

        // Both models are normalized in place, so this call changes the caller's objects; the
        // comparison is ordinal string equality.
        model.TrimAll();
        other.TrimAll();

        return model.PaddingTop == other.PaddingTop && model.PaddingBottom == other.PaddingBottom;
    }

    public static Padding2TbSelectModel TrimAll(this Padding2TbSelectModel model)
    {
        if (model != null)
        {
            model.PaddingTop = Padding4SelectHelper.Normalize(model.PaddingTop);
            model.PaddingBottom = Padding4SelectHelper.Normalize(model.PaddingBottom);
        }

        return model;
    }

    public static string MakeSingle(this Padding2TbSelectModel model)
    {
        if (model == null)
        {
            return string.Empty;
        }

        var t = Padding4SelectHelper.Normalize(model.PaddingTop);
        var b = Padding4SelectHelper.Normalize(model.PaddingBottom);

        // Both sides are emitted even when equal, then trimmed: top 5px and bottom 8px give '5px
        // 8px', while an empty top with bottom 8px gives just '8px'.
        return (t + " " + b).Trim();
    }
}
