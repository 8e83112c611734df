/*
 * Defines a single-line link-label field that stores a title and a URL in DynamicSettings. It asks
 * for no separate label and never resizes vertically. FormatString returns the value's plain
 * string form.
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
   public class WebStyleFieldDefinitionLinkLabel : WebStyleFieldDefinitionBaseSingleLine
   {
      #region Constructors

      public WebStyleFieldDefinitionLinkLabel(IArticleStyleLike style)
         : base(StyleFieldType.LinkLabel, style)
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
      /// Unlike Label and InfoIcon, there is no DisplayName fallback here. The raw "Title" setting
      /// is returned as stored.
      /// </summary>
      public string Title
      {
         get
         {
            return DynamicSettings["Title"];
         }
         set
         {
            DynamicSettings["Title"] = value;
         }
      }

      /// <summary>
      /// Stored and returned as given, with no check of its form.
      /// </summary>
      public string Url
      {
         get
         {
            return DynamicSettings["Url"];
         }
         set
         {
            DynamicSettings["Url"] = value;
         }
      }

      public override bool IsHtmlFieldType
      {
         get
         {
            return false;
         }
      }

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
            return new StyleFieldDefinitionPropertyGridProviderLinkLabel(this);
         }
      }

      /// <summary>
      /// Returns the value's string form, or an empty string for null.
      /// </summary>
      public override string FormatString(object fieldValue, WebProject webProject)
      {
         return (ConvertHelper.ToString(fieldValue) ?? string.Empty);
      }
   }
}
