/*
 * Defines a single-line style field for selecting an item template. The constructor names it from
 * a localized resource string. Its only own setting is the text stored under "emptyValueText". It
 * never resizes vertically, is not an HTML field, and hands its editing to a dedicated property
 * grid provider.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls
{
   public class WebStyleFieldDefinitionItemTemplateSelect : WebStyleFieldDefinitionBaseSingleLine
   {
      #region Constructors

      public WebStyleFieldDefinitionItemTemplateSelect(IArticleStyleLike style)
         : base(StyleFieldType.ItemTemplateSelect, style)
      {
         // This runs after the base constructor, so the resource string replaces any name the base
         // set.
         Name = Resources.SR_WebStyleFieldDefinitionItemTemplateSelect_WebStyleFieldDefinitionItemTemplateSelect_View;
      }

      #endregion

      /// <summary>
      /// Returned exactly as stored under "emptyValueText", with no default applied.
      /// </summary>
      public string EmptyValueText
      {
         get
         {
            return DynamicSettings["emptyValueText"];
         }
         set
         {
            DynamicSettings["emptyValueText"] = value;
         }
      }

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
      /// Each read creates a new provider bound to this definition, so no provider state carries
      /// over between reads.
      /// </summary>
      public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
      {
         get
         {
            return new StyleFieldDefinitionPropertyGridProviderItemTemplateSelect(this);
         }
      }
   }
}
