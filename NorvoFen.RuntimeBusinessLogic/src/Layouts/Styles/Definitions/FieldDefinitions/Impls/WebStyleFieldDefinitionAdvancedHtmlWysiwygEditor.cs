namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;

using System.Linq;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls.HtmlEditorToolbarButtons;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;
using ZetaLongPaths;
using Newtonsoft.Json.Linq;

/// <summary>
/// WebStyleFieldDefinitionAdvancedHtmlWysiwygEditor.
/// </summary>
public class WebStyleFieldDefinitionAdvancedHtmlWysiwygEditor : WebStyleFieldDefinitionBaseMultiLine
{
    /// <summary>
    /// Initializes a new instance of the <see cref="WebStyleFieldDefinitionAdvancedHtmlWysiwygEditor"/> class.
    /// </summary>
    /// <param name="style">Style</param>
    public WebStyleFieldDefinitionAdvancedHtmlWysiwygEditor(Layouts.Styles.Articles.IArticleStyleLike style)
        : base(StyleFieldType.HtmlWysiwygEditor, style)
    {
    }

    /// <summary>
    /// Gets a value indicating whether it is capable of being resized in y.
    /// </summary>
    /// <value>
    /// The is capable of being resized in y.
    /// </value>
    public override bool IsCapableOfBeingResizedInY
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Gets a value indicating whether this instance is HTML field type.
    /// </summary>
    /// <value>
    ///   <c>true</c> if this instance is HTML field type; otherwise, <c>false</c>.
    /// </value>
    public override bool IsHtmlFieldType
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Gets the property grid provider.
    /// </summary>
    /// <value>The property grid provider.</value>
    public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
    {
        get
        {
            return new StyleFieldDefinitionPropertyGridProviderAdvancedHtmlWysiwygEditor(this);
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether [minimal editor].
    /// </summary>
    /// <value>
    ///   <c>true</c> if [minimal editor]; otherwise, <c>false</c>.
    /// </value>
    public bool MinimalEditor
    {
        get
        {
            // The setting is kept as text in DynamicSettings; the setter writes bool.ToString(),
            // so the stored value is "True" or "False".
            return ConvertHelper.ToBoolean(this.DynamicSettings["minimalEditor"]);
        }

        set
        {
            this.DynamicSettings["minimalEditor"] = value.ToString();
        }
    }

    /// <summary>
    /// Set only by LoadFromJson, so it stays null until the field has been loaded from JSON.
    /// </summary>
    public EditorToolBarButton[] ToolBarButtons { get; private set; }

    /// <summary>
    /// Builds a new array on every read, and an empty one when no buttons have been loaded.
    /// </summary>
    public PreparedEditorToolBarButton[] PreparedToolBarButtons
    {
        get
        {
            return
                this.ToolBarButtons?.Select(this.prepareOneButton)
                    .ToArray() ?? new PreparedEditorToolBarButton[0];
        }
    }

    /// <summary>
    /// Icon file names for the button and its menu items are resolved against the style's
    /// LoadedFromJsonFolderPath.
    /// </summary>
    private PreparedEditorToolBarButton prepareOneButton(EditorToolBarButton button)
    {
        PreparedEditorToolBarButton result = new PreparedEditorToolBarButton();
        result.Button = button;
        result.IconFilePath = ZlpPathHelper.CombineFile(
                this.Style.LoadedFromJsonFolderPath,
                button.IconFileName);
        // Null or empty menu item lists become an empty array, so callers can iterate without a
        // null check.
        result.MenuItems = button.MenuItems == null || button.MenuItems.Length == 0
            ? new PreparedEditorToolBarButtonMenuItem[0]
            : button.MenuItems.Select(
                    mi => new PreparedEditorToolBarButtonMenuItem
                    {
                        MenuItem = mi,
                        IconFilePath = ZlpPathHelper.CombineFile(
                        this.Style.LoadedFromJsonFolderPath,
                        mi.IconFileName)
                    })
                .ToArray();
        return result;
    }

    public override void LoadFromJson(JObject j, string folderPath)
    {
        base.LoadFromJson(j, folderPath);
        // A missing key or a value that is not a JSON array both give an empty button list, so
        // ToolBarButtons is never null after loading.
        if (j["additionalToolBarButtons"] is JArray jToolbarButtons)
        {
            this.ToolBarButtons = jToolbarButtons.ToObject<EditorToolBarButton[]>();
        }
        else
        {
            this.ToolBarButtons = new EditorToolBarButton[0];
        }
    }
}
