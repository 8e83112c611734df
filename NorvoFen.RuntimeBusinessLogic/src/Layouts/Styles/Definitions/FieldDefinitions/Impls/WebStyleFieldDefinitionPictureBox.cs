/*
 * Defines a single-line picture-box field with a fixed height and no separate label. It keeps a
 * size mode and an image file name in DynamicSettings. The size mode defaults to "autosize" when
 * unset, and the file name defaults to an empty string. FormatString returns the value's plain
 * string form.
 */
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls
{
   public class WebStyleFieldDefinitionPictureBox : WebStyleFieldDefinitionBaseSingleLine
   {
      #region Constructors

      public WebStyleFieldDefinitionPictureBox(IArticleStyleLike style)
         : base(StyleFieldType.PictureBox, style)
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
      /// An empty or missing setting gives "autosize". Any other string is passed through
      /// unchecked, so callers must handle unknown modes.
      /// </summary>
      public string SizeMode
      {
         get
         {
            string settingsValue = DynamicSettings["SizeMode"];
            if (!string.IsNullOrEmpty(settingsValue))
            {
               return settingsValue;
            }
            return "autosize";
         }
         set
         {
            DynamicSettings["SizeMode"] = value;
         }
      }

      /// <summary>
      /// A null setting is reported as an empty string. The setter stores the value as given,
      /// including null.
      /// </summary>
      public string ImageFileName
      {
         get
         {
            return DynamicSettings["ImageFileName"] ?? string.Empty;
         }
         set
         {
            DynamicSettings["ImageFileName"] = value;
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
            return new StyleFieldDefinitionPropertyGridProviderPictureBox(this);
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
