/*
 * Defines a single-line info-icon field with a fixed height that asks for no separate label. Its
 * Title comes from the "Title" setting, or from the display name when that setting is empty.
 * FormatString returns the value's plain string form, with null mapped to an empty string.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls
{
   public class WebStyleFieldDefinitionInfoIcon : WebStyleFieldDefinitionBaseSingleLine
   {
      #region Constructors

      public WebStyleFieldDefinitionInfoIcon(IArticleStyleLike style)
         : base(StyleFieldType.InfoIcon, style)
      {}

      #endregion

      public override bool IsCapableOfBeingResizedInY
      {
         get
         {
            return false;
         }
      }

      /// <summary>
      /// An empty or missing "Title" falls back to DisplayName, and a null DisplayName falls back
      /// to an empty string, so the getter never returns null. Setting null or an empty string
      /// brings the fallback back.
      /// </summary>
      public string Title
      {
         get
         {
            string settingsValue = DynamicSettings["Title"];
            if (!string.IsNullOrEmpty(settingsValue))
            {
               return settingsValue;
            }
            return DisplayName ?? string.Empty;
         }
         set
         {
            DynamicSettings["Title"] = value;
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
      /// Always false, so no separate label is requested for this field type.
      /// </summary>
      public override bool WantShowLabel
      {
         get
         {
            return false;
         }
      }

      public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
      {
         get
         {
            return new StyleFieldDefinitionPropertyGridProviderInfoIcon(this);
         }
      }

      /// <summary>
      /// No name lookup is done here, unlike the image fields. The raw string form is returned, or
      /// an empty string for null.
      /// </summary>
      public override string FormatString(object fieldValue, WebProject webProject)
      {
         return (ConvertHelper.ToString(fieldValue) ?? string.Empty);
      }
   }
}
