/*
 * Keeps a record of the colors each article uses in the ProjectColor table, one row per OwnerID
 * and OwnerType. SetColors collects colors from the article's color-select fields, from "color:"
 * declarations in its WYSIWYG HTML fields and, for a WebArticle, from its name color. It stores
 * them as one space-separated string of ARGB integers. RemoveColors deletes an article's row, and
 * GetAllColors reads every row back through the inverse conversion. The instance methods send
 * their queries through the project's DataQuerier and skip them when that is null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Ralvenor.VoyagerLibrary.Common;
using ZetaColorTools;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using NorvoFen.Data.Abstract;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;

public sealed class ProjectUsedColors : WebManagerBase
{
    public ProjectUsedColors(WebProject webProject)
        : base(webProject)
    {
    }

    #region Static Helpers

    /// <summary>
    /// Concatenates the colors of all rows; duplicates across articles are kept, e.g. rows
    /// "-16777216 -1" and "-1" give three colors.
    /// </summary>
    public static Color[] GetAllColors(WebProject webProject)
    {
        // With no DataQuerier this is null, and the method returns an empty array.
        DataTable colors = webProject.DataQuerier?.ExecuteTable("SELECT [Colors] FROM [ProjectColor]");
        List<Color> result = new List<Color>();
        if (colors is not null)
        {
            foreach (DataRow row in colors.AsEnumerable())
            {
                var strColors = DBHelper.ReadFieldString(row["Colors"]);
                if (!string.IsNullOrEmpty(strColors))
                {
                    // RemoveEmptyEntries makes repeated spaces harmless.
                    string[] intColors = strColors.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    result.AddRange(intColors.Select(convertColor));
                }
            }
        }

        return result.ToArray();
    }

    #endregion

    #region Data

    public void RemoveColors(IArticleLike article)
    {
        if (article == null)
        {
            return;
        }

        // The type name has its quotes doubled by escapeSqlString, and the ID is inserted into the
        // query as-is.
        var query = $"DELETE FROM [ProjectColor] WHERE [OwnerID]={article.ID} AND [OwnerType]='{escapeSqlString(article.TypeName)}'";

        WebProject.DataQuerier?.ExecuteNonQuery(query);
    }

    /// <summary>
    ///     Legt die Farben für den aktuellen Artikel neu an.
    /// </summary>
    public void SetColors(IArticleLike article)
    {
        if (article == null)
        {
            return;
        }

        HashSet<Color> colors = extractColors(article);

        // An article without style field definitions leaves any existing row unchanged.
        if (colors == null)
        {
            return;
        }

        string colorString = buildString(colors);
        // An empty color set deletes the row instead of storing an empty string.
        if (string.IsNullOrEmpty(colorString))
        {
            RemoveColors(article);
            return;
        }

        string query = $"SELECT * FROM [ProjectColor] WHERE [OwnerID]={article.ID} AND [OwnerType]='{escapeSqlString(article.TypeName)}'";

        using (IAdoNetUpdater du = WebProject.DataQuerier?.CreateUpdater())
        {
            du?.Open(new DataCacheInformation("ProjectColor"), query);

            // Whichever row CheckGetOrAddNewRow returns gets all three columns written, so a newly
            // added row is filled completely.
            DataRow row = du?.CheckGetOrAddNewRow();

            if (row != null)
            {
                row["OwnerID"] = DBHelper.WriteField(article.ID);
                row["OwnerType"] = DBHelper.WriteField(article.TypeName);
                row["Colors"] = DBHelper.WriteField(colorString);
            }

            du?.Update(IdentityControl.None);
        }
    }

    /// <summary>
    /// Doubles single quotes so the value fits inside a SQL string literal, e.g. "O'Brien" becomes
    /// "O''Brien"; null returns null.
    /// </summary>
    private static string escapeSqlString(string value)
    {
        return value?.Replace("'", "''");
    }

    private static string buildString(ICollection<Color> colors)
    {
        // The order of colors in the string follows the HashSet's enumeration order.
        return colors.Count > 0 ? string.Join(" ", colors.Select(convertColor)) : string.Empty;
    }

    private static string convertColor(Color color)
    {
        // Invariant culture fixes the sign and digits of the stored text, e.g. Color.Red gives
        // "-65536".
        return color.ToArgb().ToString(CultureInfo.InvariantCulture);
    }

    private static Color convertColor(string color)
    {
        return Color.FromArgb(ConvertHelper.ToInt32(color));
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Returns null only when there are no style field definitions; otherwise returns a set,
    /// possibly empty. The HashSet drops colors that appear in several fields.
    /// </summary>
    private static HashSet<Color> extractColors(IArticleLike article)
    {
        var styleFieldDefinitions = article?.StyleSafe?.FieldDefinitions;

        if (styleFieldDefinitions == null)
        {
            return null;
        }

        HashSet<Color> result = new HashSet<Color>();

        // Only fields of type ColorSelect are read. A value that isn't a string, or that the
        // converter can't turn into a color, adds nothing.
        var fieldNamesColors = styleFieldDefinitions.GetAllFlat()
            .Where(fd => fd.FieldType == StyleFieldType.ColorSelect)
            .Select(fd => fd.Name);

        var vals = article.Values;

        if (vals is not null)
        {
            foreach (string singleFieldName in fieldNamesColors)
            {
                var possibleColor = vals[singleFieldName] as string;

                var col = ColorConvertingHelper.Instance
                    .ConvertHtmlColorToColor(possibleColor);
                if (col.HasValue)
                {
                    result.Add(col.Value);
                }
            }
        }

        var fieldNamesWysiwyg = styleFieldDefinitions.GetAllFlat()
            .Where(fd => fd.FieldType == StyleFieldType.HtmlWysiwygEditor)
            .Select(fd => fd.Name);

        vals = article.Values;
        if (vals is not null)
        {
            foreach (string fName in fieldNamesWysiwyg)
            {
                string fVal = vals[fName] as string;
                if (!string.IsNullOrEmpty(fVal))
                {
                    // Captures the value after "color:" when it is a 3- or 6-digit hex value with
                    // "#" or "0x", or an rgb/rgba/hsl/hsla(...) call. For example, "color:
                    // #1a2b3c" yields "#1a2b3c". "background-color: red" yields nothing because
                    // named colors aren't matched, and an 8-digit hex value fails the \b check.
                    var matches = Regex.Matches(fVal, @"color\s*:\s*((?:#|0x)(?:[a-f0-9]{3}|[a-f0-9]{6})\b|(?:rgb|hsl)a?\([^\)]*\))", RegexOptions.IgnoreCase | RegexOptions.Compiled);

                    foreach (Match singleMatch in matches
                                                 .Cast<Match>()
                                                 // ReSharper disable once ConvertClosureToMethodGroup
                                                 .Where(m => m.Success))
                    {
                        // Group 1 holds the value without the "color:" prefix.
                        var matchValue = singleMatch.Groups[1].Value;
                        var col = ColorConvertingHelper.Instance.ConvertHtmlColorToColor(matchValue);

                        if (col.HasValue)
                        {
                            result.Add(col.Value);
                        }
                    }
                }
            }
        }

        // The name color is added only when the article is a WebArticle.
        checkAddArticleColors(article as WebArticle, result);

        return result;

    }

    private static void checkAddArticleColors(WebArticle webArticle, HashSet<Color> result)
    {
        if (webArticle is null)
        {
            return;
        }

        var nc = ColorConvertingHelper.Instance.ConvertHtmlColorToColor(webArticle.NameColor);
        if (nc.HasValue)
        {
            result.Add(nc.Value);
        }
    }

    #endregion
}
