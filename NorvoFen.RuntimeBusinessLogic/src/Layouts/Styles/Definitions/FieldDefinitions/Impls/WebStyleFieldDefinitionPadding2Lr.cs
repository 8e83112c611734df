/*
 * Defines the padding style field that holds left and right values. The constructor tags it as
 * Padding2Lr, height resizing and HTML handling are switched off, and editing goes through the
 * matching property grid provider. Formatting writes out the value's own text and ignores the
 * project.
 */
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls
{
   /// <summary>
   /// Padding field for left and right values.
   /// </summary>
   public class WebStyleFieldDefinitionPadding2Lr : WebStyleFieldDefinitionBaseSingleLine
   {
      #region Constructors

      public WebStyleFieldDefinitionPadding2Lr(IArticleStyleLike style)
         : base(StyleFieldType.Padding2Lr, style)
      {}

      #endregion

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
      /// Each read creates a new provider wrapping this definition.
      /// </summary>
      public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
      {
         get
         {
            return new StyleFieldDefinitionPropertyGridProviderPadding2Lr(this);
         }
      }

      /// <summary>
      /// Uses the value's own ToString, so a null value becomes an empty string.
      /// </summary>
      public override string FormatString(object fieldValue, WebProject webProject)
      {
         // The ?? also covers a ToString that returns null. For example, a boxed 5 gives "5" and a
         // null value gives an empty string; webProject is not read.
         return (fieldValue != null ? fieldValue.ToString() : null) ?? string.Empty;
      }
   }
}
