/*
 * Defines the style field of type ItemTemplateSelect. It adds only a localized display name and
 * reports itself as a non-HTML field. Loading, storing and formatting are left entirely to
 * WebStyleFieldDefinitionBase, so this class holds no state of its own.
 */
using System.Data.Common;
using System.Windows.Forms;
using System.Xml.XPath;

using NorvoFen.RuntimeBusinessLogic.Code.Runtime;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Collections;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Items;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.SyntaxModel;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Templates;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.HTML;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.RuntimeConfig;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Scripting;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Resources;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.MediaObjects;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Syniverse;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.BusinessLogics;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Files;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Collections.Mount;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Aspects;
using NorvoFen.RuntimeBusinessLogic.Helpers;

using Zeta.EnterpriseLibrary.Common;

using NorvoFen.RuntimeBase.Code;
using NorvoFen.RuntimeBase.Code.Model;

using NorvoFen.RuntimeBusinessLogic.Code.Gui.Designers.Items;
using Zeta.EnterpriseLibrary.Common.IO;

using Zeta.EnterpriseLibrary.Data.Common.Schema;

using Zeta.EnterpriseLibrary.Data.Base;

using Zeta.EnterpriseLibrary.Data;



namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Styles.FieldDefinitions
{
	public class WebStyleFieldDefinitionItemTemplateSelect : WebStyleFieldDefinitionBase
	{
		//
		// methods
		//

		public WebStyleFieldDefinitionItemTemplateSelect(WebStyleBase style)
			: base(StyleFieldType.ItemTemplateSelect, style)
		{
			// The name is assigned after the base constructor has run, so it replaces any name the
			// base set.
			this.Name = NorvoFen.RuntimeBusinessLogic.Properties.Resources.SR_WebStyleFieldDefinitionItemTemplateSelect_WebStyleFieldDefinitionItemTemplateSelect_View;
		}

		//
		// properties
		//

		public override bool IsHtmlFieldType
		{
			// Always false for this field type, whatever the selected template produces.
			get
			{
				return false;
			}
		}
	}
}
