/*
 * Specializes the shared multi-line field base through its type tag and three property overrides
 * only; everything else, including FormatString, is inherited unchanged from the base class.
 */
using Newtonsoft.Json;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls
{
    /// <summary>
    /// Multi-line text counted as HTML content; unlike the single-line box, it can be resized
    /// vertically.
    /// </summary>
    public class WebStyleFieldDefinitionTextBoxMultiLine :
          WebStyleFieldDefinitionBaseMultiLine
    {
        public WebStyleFieldDefinitionTextBoxMultiLine(IArticleStyleLike style)
            : base(StyleFieldType.TextBoxMultiLine, style)
        {
        }

        public override bool IsCapableOfBeingResizedInY
        {
            get { return true; }
        }

        public override bool IsHtmlFieldType
        {
            // Returning true here is what separates this field from the single-line text box and
            // the token edit, both of which return false.
            get { return true; }
        }

        public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
        {
            get
            {
                // Each read builds a new provider wrapping this instance, so two reads never
                // return the same object.
                return new StyleFieldDefinitionPropertyGridProviderTextBoxMultiLine(this);
            }
        }
    }
}
