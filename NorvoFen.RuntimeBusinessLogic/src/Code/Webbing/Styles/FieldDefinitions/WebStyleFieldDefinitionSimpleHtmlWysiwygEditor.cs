/*
 * Defines the style field for simple HTML WYSIWYG editing. It passes
 * StyleFieldType.SimpleHtmlWysiwygEditor and the owning style to the multi-line base class. It
 * overrides two flags so the field is treated as edited externally and as holding HTML.
 */
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using Zeta.EnterpriseLibrary.Common.Collections;
using Zeta.EnterpriseLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets.AssetsTree.Symbols;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Style;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.FieldDefinitions
{
	public class WebStyleFieldDefinitionSimpleHtmlWysiwygEditor : WebStyleFieldDefinitionMultiLineBase
	{
		#region ctor

		public WebStyleFieldDefinitionSimpleHtmlWysiwygEditor(WebStyleBase style)
			: base(StyleFieldType.SimpleHtmlWysiwygEditor, style)
		{
		}

		#endregion

		#region IsExternEditField

		/// <summary>
		/// Constant true for every instance, independent of the style.
		/// </summary>
		public override bool IsExternEditField
		{
			get { return true; }
		}

		#endregion

		#region IsHtmlFieldType

		public override bool IsHtmlFieldType
		{
			get { return true; }
		}

		#endregion
	}
}
