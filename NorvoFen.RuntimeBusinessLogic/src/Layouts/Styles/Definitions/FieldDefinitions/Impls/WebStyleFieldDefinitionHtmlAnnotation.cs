/*
 * Defines a fixed-height HTML annotation that is shown in the GUI only, has no label and is always
 * treated as single line. The annotation body lives in DynamicSettings under "Text" and is exposed
 * through ListValues. Depending on UseAlternativeRenderer, GetText either wraps that body into a
 * full HTML document via HtmlAnnotationHelper or returns it unchanged.
 */
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls.HtmlAnnotations;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls
{
    public sealed class WebStyleFieldDefinitionHtmlAnnotation : WebStyleFieldDefinitionBaseMultiLine
    {
        /// <summary>
        /// Sets Name from a resource string after the base constructor has run, so this name
        /// replaces any name the base assigned.
        /// </summary>
        public WebStyleFieldDefinitionHtmlAnnotation(IArticleStyleLike style)
            : base(StyleFieldType.HtmlAnnotation, style)
        {
            // ReSharper disable once LocalizableElement
            Name = Resources.Str_WebStyleFieldDefinitionHtmlAnnotation_HtmlAnnotation;
        }

        public override bool IsCapableOfBeingResizedInY => false;

        public override string ListValues
        {
            get => DynamicSettings["Text"];
            set => DynamicSettings["Text"] = value;
        }

        public override bool IsHtmlFieldType => true;

        public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider => new StyleFieldDefinitionPropertyGridProviderHtmlAnnotation(this);

        public override bool HasLabel => false;

        public bool UseAlternativeRenderer
        {
            get => ConvertHelper.ToBoolean(DynamicSettings["UseAlternativeRenderer"]);
            set => DynamicSettings["UseAlternativeRenderer"] = value.ToString();
        }

        public override bool IsForGuiOnly => true;

        /// <summary>
        /// The getter ignores stored state and returns true. The setter passes true to the base
        /// whatever value it receives, so this field cannot be switched to multi-line.
        /// </summary>
        public override bool TreatAsSingleLine
        {
            get => true;
            set => base.TreatAsSingleLine = true;
        }

        public override bool WantShowLabel => false;

        public override string FormatString(object fieldValue, WebProject webProject)
        {
            return WebHelper.GetUserReadableObjectName(ConvertHelper.ToString(fieldValue), webProject) ?? string.Empty;
        }

        public string GetText(IHtmlAnnotationEnvironment env, WebPage contextPage, ISimpleLiveNameValueStorage liveOtherValues)
        {
            // With the flag unset, the body is expanded into a full document using the
            // environment, the context page and the live values. With the flag set, those three
            // arguments go unused and the stored text is returned raw.
            if (!UseAlternativeRenderer)
            {
                return HtmlAnnotationHelper.MakeFullHtmlDocument(env, ListValues, contextPage, liveOtherValues);
            }

            return ListValues;
        }
    }
}
