/*
 * Holds an article's four order positions and defines a total ordering over them: container first,
 * then paragraph, then column, then the article's own position. CompareTo builds on the == and >
 * operators, while Equals, GetHashCode and == all compare the same four fields, so equal positions
 * also hash alike.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Common;

internal class ArticlePositionInfo : IComparable, IComparable<ArticlePositionInfo>
{
    /// <summary>
    /// Each position starts at -1 until set.
    /// </summary>
    public int ItemPosition { get; set; } = -1;

    public int ItemParagraphPosition { get; set; } = -1;

    public int ItemColumnPosition { get; set; } = -1;

    public int ItemContainerPosition { get; set; } = -1;

    /// <summary>
    /// The argument is cast directly, so it must be an ArticlePositionInfo.
    /// </summary>
    public int CompareTo(object? obj)
    {
        return CompareTo((ArticlePositionInfo)obj!);
    }

    public int CompareTo(ArticlePositionInfo? other)
    {
        // Example: container 1, paragraph 2 against container 1, paragraph 3 is neither equal nor
        // greater, so this returns -1.
        if (this == other)
            return 0;
        if (this > other!)
            return 1;

        return -1;
    }

    protected bool Equals(ArticlePositionInfo other)
    {
        return ItemPosition == other.ItemPosition && ItemParagraphPosition == other.ItemParagraphPosition && ItemColumnPosition == other.ItemColumnPosition && ItemContainerPosition == other.ItemContainerPosition;
    }

    public override bool Equals(object? obj)
    {
        if (obj is null)
            return false;
        if (ReferenceEquals(this, obj))
            return true;
        // Requires the exact runtime type, so a derived instance never equals a base one.
        if (obj.GetType() != GetType())
            return false;
        return Equals((ArticlePositionInfo)obj);
    }

    public override int GetHashCode()
    {
        // Mixes the fields by multiplying the running value by 397 and XORing in the next field.
        return ((ItemPosition * 397 ^ ItemParagraphPosition) * 397 ^ ItemColumnPosition) * 397 ^ ItemContainerPosition;
    }

    /// <summary>
    /// Compares field by field in order of significance; the first difference decides, and
    /// ItemPosition only breaks a tie on the other three.
    /// </summary>
    public static bool operator >(ArticlePositionInfo a, ArticlePositionInfo b)
    {
        if (a.ItemContainerPosition > b.ItemContainerPosition)
            return true;
        if (a.ItemContainerPosition < b.ItemContainerPosition)
            return false;

        if (a.ItemParagraphPosition > b.ItemParagraphPosition)
            return true;
        if (a.ItemParagraphPosition < b.ItemParagraphPosition)
            return false;

        if (a.ItemColumnPosition > b.ItemColumnPosition)
            return true;
        if (a.ItemColumnPosition < b.ItemColumnPosition)
            return false;

        return a.ItemPosition > b.ItemPosition;
    }

    /// <summary>
    /// Mirror of &gt; with the comparisons reversed; equal positions give false for both.
    /// </summary>
    public static bool operator <(ArticlePositionInfo a, ArticlePositionInfo b)
    {
        if (a.ItemContainerPosition < b.ItemContainerPosition)
            return true;
        if (a.ItemContainerPosition > b.ItemContainerPosition)
            return false;

        if (a.ItemParagraphPosition < b.ItemParagraphPosition)
            return true;
        if (a.ItemParagraphPosition > b.ItemParagraphPosition)
            return false;

        if (a.ItemColumnPosition < b.ItemColumnPosition)
            return true;
        if (a.ItemColumnPosition > b.ItemColumnPosition)
            return false;

        return a.ItemPosition < b.ItemPosition;
    }

    /// <summary>
    /// Null on both sides counts as equal, null on one side as different.
    /// </summary>
    public static bool operator ==(ArticlePositionInfo? a, ArticlePositionInfo? b)
    {
        if (a is null && b is null)
            return true;

        if (a is null || b is null)
            return false;

        return a.ItemParagraphPosition == b.ItemParagraphPosition && a.ItemColumnPosition == b.ItemColumnPosition && a.ItemPosition == b.ItemPosition && a.ItemContainerPosition == b.ItemContainerPosition;
    }

    public static bool operator !=(ArticlePositionInfo? a, ArticlePositionInfo? b)
    {
        if (a is null && b is null)
            return false;

        if (a is null || b is null)
            return true;

        return a.ItemParagraphPosition != b.ItemParagraphPosition || a.ItemColumnPosition != b.ItemColumnPosition || a.ItemPosition != b.ItemPosition || a.ItemContainerPosition != b.ItemContainerPosition;
    }
}
