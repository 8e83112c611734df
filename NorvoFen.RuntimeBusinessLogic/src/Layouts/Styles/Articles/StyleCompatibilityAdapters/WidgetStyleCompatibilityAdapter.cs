/*
 * Rewrites a widget style's list of field definitions into a table-panel layout. Run creates a
 * root panel with three columns: an auto-sized label column, a relative 100 control column and an
 * auto-sized info-icon column. doRun gives each field its own row, places a label to its left and
 * an info icon to its right where wanted, turns line-count heights of multi-line fields into
 * pixels, and recurses into children by wrapping them in a nested panel laid out the same way. The
 * style's field list is then replaced by the single root panel, and a persisted setting can make
 * Run write the converted style beside its source JSON file.
 */
using System.Diagnostics;
using System.Text;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.StyleCompatibilityAdapters;

internal sealed class WidgetStyleCompatibilityAdapter
{
    /// <summary>
    /// Children are wrapped only while the current level is at most 10, so doRun runs at levels 0
    /// to 11, and children met at level 11 stay unchanged.
    /// </summary>
    private const int maxNestingLevel = 10;

    /// <summary>
    /// Instance lock around the optional file write. As an instance field, it only orders writes
    /// made through the same adapter.
    /// </summary>
    private readonly Lock _typeLock = new();

    /// <summary>
    /// textBoxSingleLineHeightPixelDpiUnaware is the pixel height of one text line used for height
    /// conversion (default 30). Run works on style.FieldDefinitions as they stand, so calling it
    /// again on the same style nests the previous root panel inside a new one.
    /// </summary>
    public void Run(WebArticleStyle style, int textBoxSingleLineHeightPixelDpiUnaware = 30)
    {
        var sw = new Stopwatch();
        sw.Start();

        WebStyleFieldDefinitionTablePanel root = createRootPanel(style, "root");
        doRun(style, root, style.FieldDefinitions, 0, textBoxSingleLineHeightPixelDpiUnaware);

        // The style's list is replaced only after the whole tree is laid out.
        style.ChangeFieldDefinitions([root]);

        sw.Stop();
        LogAndTraceHelper.LogInfo($"WidgetStyleCompatibilityAdapter.Run for '{style.Name}' took {sw.ElapsedMilliseconds:N0} ms.");

        // The write happens only when the stored setting is true and the style came from an
        // existing file. Every style in one folder writes to the same
        // "_widget-autoconverted.json.txt" there, overwriting earlier output.
        if (ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("WidgetStyleCompatibilityAdapter.PersistResult")) &&
            !string.IsNullOrEmpty(style.LoadedFromJsonFilePath) &&
            File.Exists(style.LoadedFromJsonFilePath))
        {
            lock (_typeLock)
            {
                string newFileName = ZspPathHelper.Combine(
                    ZspPathHelper.GetDirectoryPathNameFromFilePath(style.LoadedFromJsonFilePath),
                    "_widget-autoconverted.json.txt");
                string newContent = style.StoreToJsonString();
                File.WriteAllText(newFileName, newContent, Encoding.UTF8);
            }
        }
    }

    /// <summary>
    /// Appends one row to parent for each field and changes each definition in place: column index,
    /// span, row, dock, margin and height. Column 0 holds labels, column 1 holds controls and
    /// column 2 holds info icons.
    /// </summary>
    private void doRun(WebArticleStyle style, WebStyleFieldDefinitionTablePanel parent, WebStyleFieldDefinitionBase[] fieldDefinitions, int nestingLevel, int textBoxSingleLineHeightPixelDpiUnaware)
    {
        // If any field in this list has a label, fields without one go to column 1, so all
        // controls line up.
        bool addLabels = fieldDefinitions.Any(hasLabel);
        bool someControlBeforeHasNowInfoIcon = false;
        WebStyleFieldDefinitionBase? controlBefore = null;
        foreach (WebStyleFieldDefinitionBase fd in fieldDefinitions)
        {
            // Only a multi-line final field gets a Relative row, which later fills the remaining
            // height; all other rows size to their content.
            bool isLast = fieldDefinitions.Last() == fd;
            bool isMultiLine = fd is WebStyleFieldDefinitionBaseMultiLine;
            int row = addRow(parent, (isLast && isMultiLine) ? TablePanelColumnOrRowStyle.Relative : TablePanelColumnOrRowStyle.AutoSize);
            int column = 0;
            int columnSpan = 2;
            bool isLine = false;

            // Lines span all three columns from column 0 and never get a label.
            if (fd is WebStyleFieldDefinitionLine)
            {
                columnSpan = 3;
                isLine = true;
            }

            if (isLine == false)
            {
                // Worked cases: a labelled field puts the label at 0 and the field at 1 with span
                // 1. OccupyLabelSpace gives column 0 with span 2. An unlabelled field in a list
                // that has labels goes to column 1 with span 1. Any other field takes column 0
                // with span 2.
                if (hasLabel(fd))
                {
                    // Trim(':') strips colons at both ends before one is appended, so "Name",
                    // ":Name" and "Name::" all become "Name:". The top margin is 9 after a text
                    // box or up-down and 2 otherwise.
                    var label = new WebStyleFieldDefinitionLabel(style)
                    {
                        ColumnIndex = column,
                        RowIndex = row,
                        Title = fd.Label?.Trim(':') ?? string.Empty,
                        Dock = System.Windows.Forms.DockStyle.None,
                        Margin = hasControlNowBottomMarginEffect(controlBefore) ? new System.Windows.Forms.Padding(0, 9, 8, 7) : new System.Windows.Forms.Padding(0, 2, 8, 7),
                    };

                    if (string.IsNullOrEmpty(label.Title) == false)
                    {
                        label.Title += ":";
                    }

                    parent.AddFieldDefinition(label);
                    column++;
                    columnSpan = 1;
                }
                else if (fd.OccupyLabelSpace)
                {
                    column = 0;
                    columnSpan = 2;
                }
                else if (addLabels)
                {
                    column = 1;
                    columnSpan = 1;
                }
            }

            fd.ColumnIndex = column;
            fd.ColumnSpan = columnSpan;
            fd.RowIndex = row;
            fd.Dock = System.Windows.Forms.DockStyle.Top;
            // The top margin is 7 after a text box or up-down and 0 otherwise. The right margin of
            // 8 separates the field from the icon column and is cleared below when this list has
            // no icon.
            fd.Margin = hasControlNowBottomMarginEffect(controlBefore) ? new System.Windows.Forms.Padding(0, 7, 8, 7) : new System.Windows.Forms.Padding(0, 0, 8, 7);

            // Only multi-line fields are converted, for example Height 4 with the default 30
            // becomes 120 pixels. Setting the flag keeps the height from being multiplied a second
            // time.
            if (fd is WebStyleFieldDefinitionBaseMultiLine && fd.TreatHeightAsPixel == false)
            {
                // Not DPI aware height usage switched to DPI aware height usage.
                int singleLineHeight = textBoxSingleLineHeightPixelDpiUnaware;
                fd.Height = fd.Height * singleLineHeight;
                fd.MinHeight = fd.Height;
                fd.TreatHeightAsPixel = true;
            }

            // Fields that are not single-line and have pixel heights may not shrink below their
            // height.
            if (fd is { TreatAsSingleLine: false, TreatHeightAsPixel: true })
            {
                fd.MinHeight = fd.Height;
            }

            // A fixed width docks the field left instead of stretching it across the column.
            if (fd.Width > 0)
            {
                fd.Dock = System.Windows.Forms.DockStyle.Left;
            }

            if (fd is WebStyleFieldDefinitionHtmlAnnotation)
            {
                fd.ListValues = changeHtmlCode(fd.ListValues);
            }

            // The final multi-line field fills its Relative row, sizes automatically and loses its
            // bottom margin. TreatHeightAsPixel is cleared here after the conversion above has
            // already set MinHeight.
            if (isLast && isMultiLine)
            {
                fd.Dock = System.Windows.Forms.DockStyle.Fill;
                fd.AutoSize = true;
                fd.TreatHeightAsPixel = false;

                if (fd.Margin.HasValue)
                {
                    var margin = fd.Margin.Value;
                    margin.Bottom = 0;
                    fd.Margin = margin;
                }
            }

            parent.AddFieldDefinition(fd);
            // The column moves past the field, so its info icon lands in the next column, e.g.
            // column 2 for a labelled field at column 1.
            column += columnSpan;
            // The icon takes the same row. Its top margin is 10 after a text box or up-down and 3
            // otherwise.
            if (fd.WantShowInfoText)
            {
                var infoText = new WebStyleFieldDefinitionInfoIcon(style)
                {
                    ColumnIndex = column,
                    RowIndex = row,
                    Dock = System.Windows.Forms.DockStyle.None,
                    Margin = hasControlNowBottomMarginEffect(controlBefore) ? new System.Windows.Forms.Padding(0, 10, 0, 7) : new System.Windows.Forms.Padding(0, 3, 0, 7),
                    UserInfoText = fd.UserInfoText
                };
                parent.AddFieldDefinition(infoText);
                someControlBeforeHasNowInfoIcon = true;
            }

            // Children are laid out in their own panel by the same rules, and that single panel
            // then replaces the field's children.
            IList<WebStyleFieldDefinitionBase> children = fd.GetChildren();
            if (children.Any() && nestingLevel <= maxNestingLevel)
            {
                var panel = createRootPanel(style, $"root{nestingLevel + 1}");

                doRun(style, panel, children.ToArray(), nestingLevel + 1, textBoxSingleLineHeightPixelDpiUnaware);

                fd.SetChildren([panel]);
            }

            // The field's type sets the top margins of the next row.
            controlBefore = fd;
        } // end foreach fieldDefinition

        if (someControlBeforeHasNowInfoIcon == false)
        {
            // It's an odd tablePanel, because the AutoSize column 3 (that stands for the info text) is useless.
            parent.Columns.RemoveAt(parent.Columns.Count - 1);

            // No info text? Then there's no reason for a right margin.
            foreach (WebStyleFieldDefinitionBase fd in fieldDefinitions)
            {
                // Only the fields of this list change; the labels added above keep their right
                // margin of 8.
                if (fd.Margin.HasValue)
                {
                    var margin = fd.Margin.Value;
                    margin.Right = 0;
                    fd.Margin = margin;
                }
            }
        }
    }

    /// <summary>
    /// True when the previous field is a single-line text box, a multi-line text box or a
    /// single-line up-down. It is false for null, which is the first row.
    /// </summary>
    private static bool hasControlNowBottomMarginEffect(WebStyleFieldDefinitionBase? fd)
    {
        bool result = fd is WebStyleFieldDefinitionTextBoxSingleLine || fd is WebStyleFieldDefinitionTextBoxMultiLine || fd is WebStyleFieldDefinitionSingleLineUpDown;
        return result;
    }

    /// <summary>
    /// Returns the input unchanged when it is blank or lacks either '&lt;' or '&gt;'. Otherwise it
    /// passes the text to StripHtmlTagsIntelliNew with the listed tag names.
    /// </summary>
    private string? changeHtmlCode(string? htmlCode)
    {
        if (string.IsNullOrWhiteSpace(htmlCode))
        {
            return htmlCode;
        }

        if (htmlCode.Contains('<') == false)
        {
            return htmlCode;
        }

        if (htmlCode.Contains('>') == false)
        {
            return htmlCode;
        }

        string? newHtmlCode = NorvoFen.RuntimeBase.Sys.ProducerStringHelper.StripHtmlTagsIntelliNew(
            htmlCode,
            ["br", "color", "backcolor", "size", "b", "i", "s", "u", "r", "sub", "sup", "font", "image", "p", "href", "a", "nbsp",]
        );
        // Only Environment.NewLine sequences are removed ("\r\n" on Windows); a bare "\n" stays.
        newHtmlCode = newHtmlCode?.Replace(Environment.NewLine, string.Empty);
        return newHtmlCode;
    }

    /// <summary>
    /// True only for a non-blank Label with ShowLabel on, OccupyLabelSpace off, and a field that is
    /// not an HTML annotation.
    /// </summary>
    private bool hasLabel(WebStyleFieldDefinitionBase fieldDefinition)
    {
        return string.IsNullOrWhiteSpace(fieldDefinition.Label) == false
            && fieldDefinition is not null
            && fieldDefinition.ShowLabel
            && fieldDefinition.OccupyLabelSpace == false
            && fieldDefinition is not WebStyleFieldDefinitionHtmlAnnotation;
    }

    /// <summary>
    /// Every panel, root or nested, starts with the three columns; doRun removes the last one when
    /// its list shows no info icon.
    /// </summary>
    private WebStyleFieldDefinitionTablePanel createRootPanel(WebArticleStyle style, string panelName)
    {
        return new WebStyleFieldDefinitionTablePanel(style)
        {
            Name = panelName,
            Dock = System.Windows.Forms.DockStyle.Fill,
            WantAddStuffingRow = AddStuffing.Auto,
            AutoScroll = true,
            Columns =
                {
                    new TablePanelColumn { Width = 0, Style = TablePanelColumnOrRowStyle.AutoSize },
                    new TablePanelColumn { Width = 100, Style = TablePanelColumnOrRowStyle.Relative },
                    new TablePanelColumn { Width = 0, Style = TablePanelColumnOrRowStyle.AutoSize },
                }
        };
    }

    private int addRow(WebStyleFieldDefinitionTablePanel tablePanel, TablePanelColumnOrRowStyle style)
    {
        // The new row's index is the count before adding, e.g. 0 for the first row.
        int newRow = tablePanel.Rows.Count;
        // Height 100 has an effect only on Relative rows (100 %, filling the rest); AutoSize rows size to their content.
        tablePanel.Rows.Add(new TablePanelRow { Height = 100, Style = style });
        return newRow;
    }
}
