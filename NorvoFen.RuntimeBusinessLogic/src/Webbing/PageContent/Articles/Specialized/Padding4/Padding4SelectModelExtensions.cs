/*
 * Tests, compares, copies and combines the four sides of a Padding4SelectModel. Each side is
 * cleaned with Padding4SelectHelper.Normalize; TrimAll, IsAllSame and IsEqualTo store the
 * normalized values back into the models they receive, and MakeSingle turns the four sides into a
 * CSS-style shorthand of one to four values.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Specialized.Padding4;

public static class Padding4SelectModelExtensions
{
    /// <summary>
    /// Only null counts as empty; a model with all four sides blank is not empty, so MergeModel
    /// still writes it.
    /// </summary>
    public static bool IsEmpty(this Padding4SelectModel model)
    {
        return model == null;
    }

    public static bool HasTopValue(this Padding4SelectModel model)
    {
        return model != null && !string.IsNullOrWhiteSpace(model.PaddingTop);
    }

    public static bool HasRightValue(this Padding4SelectModel model)
    {
        return model != null && !string.IsNullOrWhiteSpace(model.PaddingRight);
    }

    public static bool HasBottomValue(this Padding4SelectModel model)
    {
        return model != null && !string.IsNullOrWhiteSpace(model.PaddingBottom);
    }

    public static bool HasLeftValue(this Padding4SelectModel model)
    {
        return model != null && !string.IsNullOrWhiteSpace(model.PaddingLeft);
    }

    public static bool IsAllSame(this Padding4SelectModel model)
    {
        if (model == null)
        {
            return true;
        }

        // Normalizing first lets values differing only in case or spacing match and turns null
        // sides into empty strings, so a model with every side blank counts as all the same.
        model.TrimAll();

        return model.PaddingLeft == model.PaddingTop &&
               model.PaddingLeft == model.PaddingRight &&
               model.PaddingLeft == model.PaddingBottom;
    }

    public static Padding4SelectModel Clone(this Padding4SelectModel model)
    {
        // Copies the four string references; null gives null.
        return model == null
                   ? null
                   : new Padding4SelectModel
                     {
                         PaddingLeft = model.PaddingLeft,
                         PaddingTop = model.PaddingTop,
                         PaddingRight = model.PaddingRight,
                         PaddingBottom = model.PaddingBottom
                     };
    }

    public static bool IsEqualTo(this Padding4SelectModel model, Padding4SelectModel other)
    {
        if (model == null && other == null)
        {
            return true;
        }

        if (model == null || other == null)
        {
            return false;
        }

        // Both arguments are normalized in place before the ordinal comparison, so the caller's
        // models are changed by this call.
        model.TrimAll();
        other.TrimAll();

        return model.PaddingLeft == other.PaddingLeft &&
               model.PaddingTop == other.PaddingTop &&
               model.PaddingRight == other.PaddingRight &&
               model.PaddingBottom == other.PaddingBottom;
    }

    public static Padding4SelectModel TrimAll(this Padding4SelectModel model)
    {
        if (model != null)
        {
            model.PaddingLeft = Padding4SelectHelper.Normalize(model.PaddingLeft);
            model.PaddingTop = Padding4SelectHelper.Normalize(model.PaddingTop);
            model.PaddingRight = Padding4SelectHelper.Normalize(model.PaddingRight);
            model.PaddingBottom = Padding4SelectHelper.Normalize(model.PaddingBottom);
        }

        return model;
    }

    public static string MakeSingle(this Padding4SelectModel model)
    {
        if (model == null)
        {
            return string.Empty;
        }

        var l = Padding4SelectHelper.Normalize(model.PaddingLeft);
        var t = Padding4SelectHelper.Normalize(model.PaddingTop);
        var r = Padding4SelectHelper.Normalize(model.PaddingRight);
        var b = Padding4SelectHelper.Normalize(model.PaddingBottom);

        // Checks run from most to least compact: all sides 5px give '5px'; left and right 10px
        // with top and bottom 5px give '5px 10px'; left and right 10px, top 5px, bottom 8px give
        // '5px 10px 8px'; otherwise top, right, bottom, left.
        if (l == t && l == r && l == b)
        {
            return (t ?? "").Trim();
        }

        if (l == r && t == b)
        {
            return (t + " " + r).Trim();
        }

        // left and right are symmetric
        if (l == r)
        {
            return $"{t} {r} {b}".Trim();
        }

        return $"{t} {r} {b} {l}".Trim();
    }
}
