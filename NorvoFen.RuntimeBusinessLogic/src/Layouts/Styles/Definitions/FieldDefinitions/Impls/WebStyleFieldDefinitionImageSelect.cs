/*
 * Defines a single-line image-selection style field whose size handling switches on its
 * "largePreviewImage" setting. Every property reads and writes strings in the inherited
 * DynamicSettings store. While that flag is false, the field stays single-line and not vertically
 * resizable. In that state InitialHeight uses the "InitialHeight" key, and Height and
 * TreatHeightAsPixel go to the base class. When the flag is true, the field becomes resizable in Y
 * and keeps its height and pixel flag in its own "height" and "treatHeightAsPixel" settings.
 * FormatString turns a stored value into a readable object name through WebHelper.
 */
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
   public class WebStyleFieldDefinitionImageSelect : WebStyleFieldDefinitionBaseSingleLine
   {
      #region Constructors

      public WebStyleFieldDefinitionImageSelect(IArticleStyleLike style)
         : base(StyleFieldType.ImageSelect, style)
      {}

      #endregion

      /// <summary>
      /// Both this and TreatAsSingleLine derive from LargePreviewImage, so a field is resizable
      /// exactly when it is not single-line.
      /// </summary>
      public override bool IsCapableOfBeingResizedInY
      {
         get
         {
            return LargePreviewImage;
         }
      }

      public override bool TreatAsSingleLine
      {
         get
         {
            return !LargePreviewImage;
         }
      }

      /// <summary>
      /// Stored as bool.ToString() text under "largePreviewImage". Flipping it changes which keys
      /// InitialHeight, Height and TreatHeightAsPixel use, so values written before the switch are
      /// not seen after it.
      /// </summary>
      public bool LargePreviewImage
      {
         get
         {
            return DynamicSettings["largePreviewImage"].ToBoolean();
         }
         set
         {
            DynamicSettings["largePreviewImage"] = value.ToString();
         }
      }

      public string FilterName
      {
         get
         {
            return DynamicSettings["filterName"];
         }
         set
         {
            DynamicSettings["filterName"] = value;
         }
      }

      public string FilterCategory
      {
         get
         {
            return DynamicSettings["filterCategory"];
         }
         set
         {
            DynamicSettings["filterCategory"] = value;
         }
      }

      /// <summary>
      /// Both getter and setter route by the current LargePreviewImage value. Set LargePreviewImage
      /// before this flag, or the flag lands in the other store.
      /// </summary>
      public override bool TreatHeightAsPixel
      {
         get
         {
            if (!LargePreviewImage)
            {
               return base.TreatHeightAsPixel;
            }
            return DynamicSettings["treatHeightAsPixel"].ToBoolean();
         }
         set
         {
            if (LargePreviewImage)
            {
               DynamicSettings["treatHeightAsPixel"] = value.ToString(CultureInfo.InvariantCulture);
               return;
            }
            base.TreatHeightAsPixel = value;
         }
      }

      public override bool IsHtmlFieldType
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
            return new StyleFieldDefinitionPropertyGridProviderImageSelect(this);
         }
      }

      /// <summary>
      /// Example: with the flag off and no "InitialHeight" stored, this returns the fallback 1.
      /// With it on and no "height", it returns 4. In large mode this shares the "height" key with
      /// Height, so setting either changes both.
      /// </summary>
      public override double InitialHeight
      {
         get
         {
            if (!LargePreviewImage)
            {
               return FieldLayoutMagicValues.ToDouble(DynamicSettings["InitialHeight"], 1d, null);
            }
            return FieldLayoutMagicValues.ToDouble(DynamicSettings["height"], 4d, null);
         }
         set
         {
            if (!LargePreviewImage)
            {
               DynamicSettings["InitialHeight"] = value.ToString(CultureInfo.InvariantCulture);
               return;
            }
            DynamicSettings["height"] = value.ToString(CultureInfo.InvariantCulture);
         }
      }

      /// <summary>
      /// In large-preview mode this reads and writes the same "height" key as InitialHeight, with
      /// fallback 4. Otherwise the base class handles it.
      /// </summary>
      public override double Height
      {
         get
         {
            if (!LargePreviewImage)
            {
               return base.Height;
            }
            return FieldLayoutMagicValues.ToDouble(DynamicSettings["height"], 4d, null);
         }
         set
         {
            if (LargePreviewImage)
            {
               DynamicSettings["height"] = value.ToString(CultureInfo.InvariantCulture);
               return;
            }
            base.Height = value;
         }
      }

      /// <summary>
      /// The field value is turned into a string and resolved to a readable name for the given
      /// project. A null result becomes an empty string.
      /// </summary>
      public override string FormatString(object fieldValue, WebProject webProject)
      {
         return (WebHelper.GetUserReadableObjectName(ConvertHelper.ToString(fieldValue), webProject) ?? string.Empty);
      }
   }
}
