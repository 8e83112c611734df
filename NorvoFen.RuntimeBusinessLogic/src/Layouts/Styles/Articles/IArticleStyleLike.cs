/*
 * Style settings of an article: dialog width and height, each as a DialogSizeType unit, a value
 * and a use flag, plus resizability, field definitions that Json.NET skips through JsonIgnore, the
 * JSON folder the style was loaded from, a widget name and free-form settings.
 */
using Newtonsoft.Json;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;

public interface IArticleStyleLike
{
    DialogSizeType DialogWidthType { get; }

    int DialogWidthValue { get; }

    bool UseDialogWidth { get; }

    DialogSizeType DialogHeightType { get; }

    int DialogHeightValue { get; }

    bool UseDialogHeight { get; }

    bool UserCanResizeDialog { get; }

    [JsonIgnore] WebStyleFieldDefinitionBase[] FieldDefinitions { get; }

    string LoadedFromJsonFolderPath { get; }

    string WidgetName { get; }

    /// <summary>
    /// Beliebige weitere Einstellungen - nur Case-Sensitiv möglich
    /// </summary>
    StringStringDictionary DynamicSettings { get; }
}
