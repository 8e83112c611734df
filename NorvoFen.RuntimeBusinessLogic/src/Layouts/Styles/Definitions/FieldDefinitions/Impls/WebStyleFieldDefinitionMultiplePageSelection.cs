/*
 * Defines the style field type for choosing several pages. The constructor tags it as
 * MultiplePageSelection, the overrides fix its height and mark it as non-HTML, and checking the
 * entered values is handed to WebArticleOverviewFilterCalculator. Unlike the single-line fields
 * next to it, it derives from WebStyleFieldDefinitionBase directly, so label and formatting
 * behaviour come from that base.
 */
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools;

using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls
{
   /// <summary>
   /// Field for choosing several pages; its values are checked by the overview filter calculator.
   /// </summary>
   public class WebStyleFieldDefinitionMultiplePageSelection : WebStyleFieldDefinitionBase
   {
      /// <summary>
      /// The style goes to the base unchanged, together with the fixed field type.
      /// </summary>
      public WebStyleFieldDefinitionMultiplePageSelection(IArticleStyleLike style)
         : base(
         StyleFieldType.MultiplePageSelection, style)
      {}

      public override bool IsCapableOfBeingResizedInY
      {
         get
         {
            return false;
         }
      }

      public override bool IsHtmlFieldType
      {
         get
         {
            return false;
         }
      }

      /// <summary>
      /// Each read builds a new provider bound to this definition, so two reads never return the
      /// same instance.
      /// </summary>
      public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
      {
         get
         {
            return new StyleFieldDefinitionPropertyGridProviderMultiplePageSelection(this);
         }
      }

      /// <summary>
      /// Valid only if WebArticleOverviewFilterCalculator accepts these element values for the
      /// given project.
      /// </summary>
      public override bool CheckValidityValues(
         StringObjectDictionary elementValues,
         WebProject webProject)
      {
         // A new calculator is made on every call from the project, this definition and the
         // values, and its IsValid result is returned as it is.
         return new WebArticleOverviewFilterCalculator(
            webProject, this, elementValues).IsValid();
      }
   }
}
