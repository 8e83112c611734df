/*
 * Defines a multi-line style field for an extended image selection that never resizes vertically.
 * Its settings live in DynamicSettings. Two lookup IDs fall back to fixed identifiers when unset.
 * The initial height is parsed with the invariant culture and a fallback of 1. After JSON loading,
 * the initial height is clamped to at least 1. FormatString resolves a stored value to a readable
 * object name through WebHelper.
 */
using System;
using System.Globalization;
using Newtonsoft.Json.Linq;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.RuntimeBase.Sys;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls
{
   public class WebStyleFieldDefinitionImageSelectExtended : WebStyleFieldDefinitionBaseMultiLine
   {
      #region Constructors

      public WebStyleFieldDefinitionImageSelectExtended(IArticleStyleLike style)
         : base(StyleFieldType.ImageSelectExtended, style)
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
      /// The getter returns "header-image-width" through DefaultIfEmpty when no ID is stored. The
      /// setter stores the value as given.
      /// </summary>
      public string WidthLookupUniqueID
      {
         get
         {
            return DynamicSettings["WidthLookupUniqueID"].DefaultIfEmpty("header-image-width");
         }
         set
         {
            DynamicSettings["WidthLookupUniqueID"] = value;
         }
      }

      /// <summary>
      /// Same pattern as WidthLookupUniqueID, with "header-image-height" as the fallback ID.
      /// </summary>
      public string HeightLookupUniqueID
      {
         get
         {
            return DynamicSettings["HeightLookupUniqueID"].DefaultIfEmpty("header-image-height");
         }
         set
         {
            DynamicSettings["HeightLookupUniqueID"] = value;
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
            return new StyleFieldDefinitionPropertyGridProviderImageSelectExtended(this);
         }
      }

      /// <summary>
      /// Parsing uses the invariant culture and allows exponents, thousands separators and a
      /// trailing sign. For example, "1,250.5" becomes 1250.5. The last argument, 1, is the
      /// fallback value.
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

      public override void LoadFromJson(
         JObject json,
         string folderPath)
      {
         // The base load must run first so InitialHeight sees the freshly loaded setting. The
         // clamp then writes it back, so a stored 0.5 or -3 becomes 1, while 2.5 stays 2.5.
         base.LoadFromJson(json, folderPath);
         InitialHeight = Math.Max(1d, InitialHeight);
      }

      /// <summary>
      /// Null from the name lookup becomes an empty string.
      /// </summary>
      public override string FormatString(object fieldValue, WebProject webProject)
      {
         return (WebHelper.GetUserReadableObjectName(ConvertHelper.ToString(fieldValue), webProject) ?? string.Empty);
      }
   }
}
