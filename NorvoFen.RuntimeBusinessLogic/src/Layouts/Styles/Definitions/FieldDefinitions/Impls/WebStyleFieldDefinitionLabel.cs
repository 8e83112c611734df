/*
 * Defines a single-line label field that shows text with optional bold, grayed and size styling,
 * all kept as strings in DynamicSettings. It asks for no separate label and never resizes
 * vertically. Its Title falls back to the display name. FormatString returns the value's plain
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
   public class WebStyleFieldDefinitionLabel : WebStyleFieldDefinitionBaseSingleLine
   {
      #region Constructors

      public WebStyleFieldDefinitionLabel(IArticleStyleLike style)
         : base(StyleFieldType.Label, style)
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
      /// Stored as bool.ToString() text under "bold" and read back with ToBoolean. IsGrayed follows
      /// the same pattern under "grayed".
      /// </summary>
      public bool Bold
      {
         get
         {
            return DynamicSettings["bold"].ToBoolean();
         }
         set
         {
            DynamicSettings["bold"] = value.ToString();
         }
      }

      public bool IsGrayed
      {
         get
         {
            return DynamicSettings["grayed"].ToBoolean();
         }
         set
         {
            DynamicSettings["grayed"] = value.ToString();
         }
      }

      /// <summary>
      /// A missing "size" setting parses as Normal. Parsing ignores case, so "small" gives Small. A
      /// name that matches no member, such as "huge", makes Enum.Parse throw ArgumentException.
      /// </summary>
      public LabelSize Size
      {
         get
         {
            return
               (LabelSize)System.Enum.Parse(typeof(LabelSize), DynamicSettings["size"] ?? LabelSize.Normal.ToString(), true);
         }
         set
         {
            DynamicSettings["size"] = value.ToString();
         }
      }

      /// <summary>
      /// An empty or missing "Title" uses DisplayName, and a null result becomes an empty string.
      /// </summary>
      public string Title
      {
         get
         {
            string settingsValue = DynamicSettings["Title"];
            return (string.IsNullOrEmpty(settingsValue) ? DisplayName : settingsValue) ?? string.Empty;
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
            return new StyleFieldDefinitionPropertyGridProviderLabel(this);
         }
      }

      /// <summary>
      /// Returns the string form of the value, or an empty string for null.
      /// </summary>
      public override string FormatString(object fieldValue, WebProject webProject)
      {
         return (ConvertHelper.ToString(fieldValue) ?? string.Empty);
      }

      #region Nested type: LabelSize

      /// <summary>
      /// Size stores the member name, not its number, so renaming a member makes previously stored
      /// names fail to parse.
      /// </summary>
      public enum LabelSize : int{
         Normal,Small,Large}

      #endregion
   }
}
