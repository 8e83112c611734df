/*
 * Defines a single-line headline field that keeps an alignment, a color and a heading level as
 * defaults in DynamicSettings. Three inherited properties are overridden only to carry
 * Browsable(false), which hides them from property browsing while the base class still does the
 * work. The initial height is parsed with the invariant culture and a fallback of 1. FormatString
 * resolves a stored value to a readable object name through WebHelper.
 */
using System.ComponentModel;
using System.Globalization;

using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls
{
   public class WebStyleFieldDefinitionSingleHeadline : WebStyleFieldDefinitionBaseSingleLine
   {
      #region Constructors

      public WebStyleFieldDefinitionSingleHeadline(IArticleStyleLike style)
         : base(StyleFieldType.SingleHeadline, style)
      {
         // The defaults are written through the setters, so the settings exist from construction
         // on: an empty alignment and level 2.
         DefaultAlign = string.Empty;
         DefaultLevel = 2;
      }

      #endregion

      /// <summary>
      /// Behaves exactly like the base property. The override exists to attach Browsable(false),
      /// which hides it from property browsing; the same holds for the two properties below.
      /// </summary>
      [Browsable(false)]
      public override double Height
      {
         get
         {
            return base.Height;
         }
         set
         {
            base.Height = value;
         }
      }

      [Browsable(false)]
      public override bool TreatHeightAsPixel
      {
         get
         {
            return base.TreatHeightAsPixel;
         }
         set
         {
            base.TreatHeightAsPixel = value;
         }
      }

      [Browsable(false)]
      public override bool IsRequiredOnlyWhenHeadlineIsEmpty
      {
         get
         {
            return base.IsRequiredOnlyWhenHeadlineIsEmpty;
         }
         set
         {
            base.IsRequiredOnlyWhenHeadlineIsEmpty = value;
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
      /// Parsed like the extended image field, but with no clamp after JSON loading, so a stored 0
      /// or a negative value is kept as is.
      /// </summary>
      public override double InitialHeight
      {
         get
         {
            return ConvertHelper.ToDouble(
               DynamicSettings["InitialHeight"],
               NumberStyles.Float | NumberStyles.AllowTrailingSign | NumberStyles.AllowThousands,
               CultureInfo.InvariantCulture,
               1d);
         }
         set
         {
            DynamicSettings["InitialHeight"] = value.ToString(CultureInfo.InvariantCulture);
         }
      }

      /// <summary>
      /// Both an empty and a missing setting give an empty string. DefaultColor below behaves the
      /// same way.
      /// </summary>
      public string DefaultAlign
      {
         get
         {
            string settingsValue = DynamicSettings["DefaultAlign"];
            if (!string.IsNullOrEmpty(settingsValue))
            {
               return settingsValue;
            }
            return string.Empty;
         }
         set
         {
            DynamicSettings["DefaultAlign"] = value;
         }
      }

      public string DefaultColor
      {
         get
         {
            string settingsValue = DynamicSettings["DefaultColor"];
            if (!string.IsNullOrEmpty(settingsValue))
            {
               return settingsValue;
            }
            return "";
         }
         set
         {
            DynamicSettings["DefaultColor"] = value;
         }
      }

      /// <summary>
      /// A missing value yields the default 2, and "3" gives 3. The setter writes invariant text
      /// for the getter to read back.
      /// </summary>
      public int DefaultLevel
      {
         get
         {
            return DynamicSettings["DefaultLevel"].ToInt32(2);
         }
         set
         {
            DynamicSettings["DefaultLevel"] = value.ToString(CultureInfo.InvariantCulture);
         }
      }

      public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
      {
         get
         {
            return new StyleFieldDefinitionPropertyGridProviderSingleHeadline(this);
         }
      }

      /// <summary>
      /// The value's string form is resolved to a readable name for the project. Null becomes an
      /// empty string.
      /// </summary>
      public override string FormatString(object fieldValue, WebProject webProject)
      {
         return (WebHelper.GetUserReadableObjectName(ConvertHelper.ToString(fieldValue), webProject) ?? string.Empty);
      }
   }
}
