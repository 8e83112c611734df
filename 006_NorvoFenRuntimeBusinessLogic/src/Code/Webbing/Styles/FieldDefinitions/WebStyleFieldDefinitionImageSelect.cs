using System.Xml;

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
	/// <summary>
	/// A field whose value names an image, with a name and a category filter kept as attributes on
	/// the field's XML element.
	/// </summary>
	public class WebStyleFieldDefinitionImageSelect : WebStyleFieldDefinitionBase
	{
		//
		// methods
		//

		public WebStyleFieldDefinitionImageSelect(WebStyleBase style)
			: base(StyleFieldType.ImageSelect, style)
		{
		}

		public override void LoadValues(XmlNode root)
		{
			base.LoadValues(root);

			// Both attributes are read through XmlHelper, so an element without them still loads.
			XmlHelper.ReadAttribute(out _filterName, root.Attributes["filtername"]);
			XmlHelper.ReadAttribute(out _filterCategory, root.Attributes["filtercategory"]);
		}

		public override void StoreValues(XmlElement root)
		{
			base.StoreValues(root);

			// SetAttribute is given the filter strings just as they are; a round trip through
			// LoadValues reads them back from the same attribute names.
			root.SetAttribute("filtername", _filterName);
			root.SetAttribute("filtercategory", _filterCategory);
		}

		/// <summary>
		/// The raw value is shown through the user-readable object name of the current project and
		/// version, not as raw text.
		/// </summary>
		public override string FormatString(object fieldValue)
		{
			return WebHelper.GetUserReadableObjectName(ConvertHelper.ToString(fieldValue), WebProject.CurrentWebProject, VersioningVersion.CurrentVersion);
		}

		#region Properties

		private string _filterName;
		public string FilterName
		{
			get
			{
				return _filterName;
			}
			set
			{
				_filterName = value;
			}
		}

		private string _filterCategory;
		public string FilterCategory
		{
			get
			{
				return _filterCategory;
			}
			set
			{
				_filterCategory = value;
			}
		}

		public override bool IsHtmlFieldType
		{
			get
			{
				return false;
			}
		}

		#endregion
	}
}
