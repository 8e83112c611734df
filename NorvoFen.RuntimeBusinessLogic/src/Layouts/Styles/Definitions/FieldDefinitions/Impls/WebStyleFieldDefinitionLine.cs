/*
 * Defines a GUI-only separator field with no label that is always treated as single-line. Its name
 * comes from a localized resource. Its settings are an initial height under a lowercase
 * "initialHeight" key and a flag for whether the line is drawn, which defaults to on.
 */
using System.Globalization;

using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls
{
   public class WebStyleFieldDefinitionLine : WebStyleFieldDefinitionBase
   {
      #region Constructors

      public WebStyleFieldDefinitionLine(IArticleStyleLike style)
         : base(StyleFieldType.Line, style)
      {
         // Assigned after the base constructor, so it replaces any name the base set.
         Name = Resources.SR_WebStyleFieldDefinitionLine_WebStyleFieldDefinitionLine_Separator;
      }

      #endregion

      public override bool IsCapableOfBeingResizedInY
      {
         get
         {
            return false;
         }
      }

      /// <summary>
      /// This uses the lowercase key "initialHeight", unlike the "InitialHeight" key in the other
      /// definitions. A missing value yields 1.
      /// </summary>
      public override double InitialHeight
      {
         get
         {
            return FieldLayoutMagicValues.ToDouble(DynamicSettings["initialHeight"], 1d, null);
         }
         set
         {
            DynamicSettings["initialHeight"] = value.ToString(CultureInfo.InvariantCulture);
         }
      }

      /// <summary>
      /// True is passed as the default, so the line is shown unless the setting says otherwise. The
      /// setter writes invariant text for the getter to read back.
      /// </summary>
      public bool ShowLine
      {
         get
         {
            return
               DynamicSettings["showLine"].ToBoolean(
                  true, CultureInfo.InvariantCulture);
         }
         set
         {
            DynamicSettings["showLine"] = value.ToString(CultureInfo.InvariantCulture);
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
            return new StyleFieldDefinitionPropertyGridProviderLine(this);
         }
      }

      public override bool HasLabel
      {
         get
         {
            return false;
         }
      }

      /// <summary>
      /// True for this type, marking the separator as existing only for the GUI.
      /// </summary>
      public override bool IsForGuiOnly
      {
         get
         {
            return true;
         }
      }

      /// <summary>
      /// The getter always reports true. The setter ignores the value it receives and passes true
      /// to the base, so the base flag cannot be cleared through this type.
      /// </summary>
      public override bool TreatAsSingleLine
      {
         get
         {
            return true;
         }
         set
         {
            base.TreatAsSingleLine = true;
         }
      }

      public override bool WantShowLabel
      {
         get
         {
            return false;
         }
      }
   }
}
