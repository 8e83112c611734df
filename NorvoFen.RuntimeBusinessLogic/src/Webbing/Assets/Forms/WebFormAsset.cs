/*
 * Models a form asset of a web project: its action, success and error URLs with their target and
 * nofollow options, a notification address and subject, a grid template name and an ordered list
 * of field elements. Load reads these from a DataRow and Store writes them back, with the elements
 * and both nofollow flags packed into one XML string in the FormFieldValues column. Validate
 * requires the name, address, URLs, action and grid template to be non-empty. CopyFrom and Clone
 * produce copies whose elements are cloned and point back to the new form. Delete runs the
 * project's dependency check before the base deletion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorvoFen.RuntimeBase.App;
using NorvoFen.RuntimeBase.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using System.Data;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using Ralvenor.VoyagerLibrary.Common;
using System.Xml;
using NorvoFen.RuntimeBase.Sys;
using Ralvenor.VoyagerLibrary.Tools;
using System.Globalization;
using NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies;
using Ralvenor.EnterpriseLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using XmlHelper = Ralvenor.VoyagerLibrary.Common.XmlHelper;
using ConvertHelper = Ralvenor.VoyagerLibrary.Common.ConvertHelper;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Forms
{
	public class WebFormAsset : WebAsset, ICloneableExtended
	{
		#region Construction
		public WebFormAsset(WebProject webProject)
			: base(AssetType.Form, webProject)
		{
		}
		#endregion

		#region Implementation of Asset members
		/// <summary>
		/// Each access wraps the 32-pixel image in a new holder.
		/// </summary>
		public MemoryStreamImageHolder LargeImage
		{
			get
			{
				return (new MemoryStreamImageHolder(AssetResourcesHolder.ImgFormBlue32));
			}
		}
		/// <summary>
		/// Each access wraps the 16-pixel image in a new holder.
		/// </summary>
		public MemoryStreamImageHolder SmallImage
		{
			get
			{
				return (new MemoryStreamImageHolder(AssetResourcesHolder.ImgFormBlue16));
			}
		}

		/// <summary>
		/// The getter returns the e-mail subject, while the setter writes base.Name, which this
		/// getter never reads back; a name set here is therefore not what Name returns.
		/// </summary>
		public override string Name
		{
			get
			{
				return (EMailSubject);
			}
			set
			{
				base.Name = value;
			}
		}
		#region Visuals
		/// <summary>
		/// Returns the category name inherited from the base asset.
		/// </summary>
		public string VisualPath
		{
			get
			{
				return (CategoryName);
			}
		}
		/// <summary>
		/// Shows the notification address as the summary.
		/// </summary>
		public string SummaryIntelligent
		{
			get
			{
				return (EMailAddress);
			}
		}
		public override string ToString()
		{
			return (Name);
		}
		#endregion
		#endregion

		#region Form specifics - action-url
		public string ActionUrl
		{
			get
			{
				return (_actionUrl);
			}
			set
			{
				_actionUrl = value;
			}
		}
		#endregion
		#region Form specifics - success page
		public string SuccessPageUrl
		{
			get
			{
				return (_successPageUrl);
			}
			set
			{
				_successPageUrl = value;
			}
		}
		#endregion
		#region Form specifics - error page
		public string ErrorPageUrl
		{
			get
			{
				return (_errorPageUrl);
			}
			set
			{
				_errorPageUrl = value;
			}
		}
		#endregion
		#region Redirection page - target
		public string SuccessPageUrlTarget
		{
			get
			{
				return (_successPageUrlTarget);
			}
			set
			{
				_successPageUrlTarget = value;
			}
		}
		#endregion
		#region Redirection page - nofollow
		public bool SuccessPageUrlNoFollow
		{
			get
			{
				return (_successPageUrlNoFollow);
			}
			set
			{
				_successPageUrlNoFollow = value;
			}
		}
		#endregion
		#region Redirection page - target
		public string ErrorPageUrlTarget
		{
			get
			{
				return (_errorPageUrlTarget);
			}
			set
			{
				_errorPageUrlTarget = value;
			}
		}
		#endregion
		#region Redirection page - nofollow
		public bool ErrorPageUrlNoFollow
		{
			get
			{
				return (_errorPageUrlNoFollow);
			}
			set
			{
				_errorPageUrlNoFollow = value;
			}
		}
		#endregion
		#region Email address (for admin)
		public string EMailAddress
		{
			get
			{
				return (_emailAddress);
			}
			set
			{
				_emailAddress = value;
			}
		}
		/// <summary>
		/// Trims the address before encrypting it; a null or empty address yields String.Empty, not
		/// an encrypted value.
		/// </summary>
		public string EncryptedEMailAddress
		{
			get
			{
				if (!String.IsNullOrEmpty(_emailAddress))
				{
					return (StringHelper.EncryptString(_emailAddress.Trim()));
				}
				else
				{
					return (String.Empty);
				}
			}
		}
		#endregion
		#region Email subject (for admin)
		public string EMailSubject
		{
			get
			{
				return (_emailSubject);
			}
			set
			{
				_emailSubject = value;
			}
		}
		#endregion
		#region Elements
		/// <summary>
		/// Exposes the internal list read-only by type; changes go through AddElement and
		/// DeleteElement.
		/// </summary>
		public IEnumerable<WebFormAssetElement> Elements
		{
			get
			{
				return (_elements);
			}
		}
		#endregion

		#region Grid-Templates
		public string GridTemplateName
		{
			get
			{
				return (_gridTemplateName);
			}
			set
			{
				_gridTemplateName = value;
			}
		}
		#endregion

		#region Private data - URLs
		private string _actionUrl = null;
		private string _successPageUrl = null;
		private string _errorPageUrl = null;

		private string _successPageUrlTarget = null;
		/// <summary>
		/// The two nofollow flags have no columns of their own. They travel as attributes of the
		/// fields XML stored in FormFieldValues.
		/// </summary>
		private bool _successPageUrlNoFollow = false;
		private string _errorPageUrlTarget = null;
		private bool _errorPageUrlNoFollow = false;
		#endregion
		#region Private data - Email
		private string _emailAddress = null;
		private string _emailSubject = null;
		#endregion

		#region Private data - Elements
		private List<WebFormAssetElement> _elements = new List<WebFormAssetElement>();
		private string _gridTemplateName = null;
		#endregion

		#region Load and store
		/// <summary>
		/// Base fields load first, so the type check below sees the row's asset type.
		/// </summary>
		public override void Load(DataRow row)
		{
			base.Load(row);

			// Right type?
			if (base.Type != AssetType.Form)
			{
				// A row for any other asset type stops loading before any form field is read.
				throw (new Exception());
			}

			// Get anything interesting
			DBHelper.ReadField(out _actionUrl, row["FormActionUrl"]);
			DBHelper.ReadField(out _successPageUrl, row["FormSuccessUrl"]);
			DBHelper.ReadField(out _errorPageUrl, row["FormErrorUrl"]);

			DBHelper.ReadField(out _successPageUrlTarget, row["FormSuccessUrlTarget"]);
			DBHelper.ReadField(out _errorPageUrlTarget, row["FormErrorUrlTarget"]);

			DBHelper.ReadField(out _emailAddress, row["FormEMail"]);
			DBHelper.ReadField(out _emailSubject, row["FormSubject"]);
			DBHelper.ReadField(out _gridTemplateName, row["FormGridTemplate"]);

			string serializedFormAssetElements;
			DBHelper.ReadField(out serializedFormAssetElements, row["FormFieldValues"]);

			// If the column is null or empty, the elements and both nofollow flags keep their
			// current values.
			loadFieldDefinitionValues(serializedFormAssetElements);

		}

		/// <summary>
		/// Mirrors Load column for column and writes the same FormFieldValues XML that Load parses.
		/// </summary>
		protected override void Store(DataRow row, StoreInformation storeInformation)
		{
			base.Store(row, storeInformation);

			// Store interesting things
			row["FormActionUrl"] = DBHelper.WriteField(_actionUrl);
			row["FormSuccessUrl"] = DBHelper.WriteField(_successPageUrl);
			row["FormErrorUrl"] = DBHelper.WriteField(_errorPageUrl);

			row["FormSuccessUrlTarget"] = DBHelper.WriteField(_successPageUrlTarget);
			row["FormErrorUrlTarget"] = DBHelper.WriteField(_errorPageUrlTarget);

			row["FormEMail"] = DBHelper.WriteField(_emailAddress);
			row["FormSubject"] = DBHelper.WriteField(_emailSubject);
			row["FormGridTemplate"] = DBHelper.WriteField(_gridTemplateName);

			// Serializing also reorders _elements and renumbers their OrderPosition, so storing
			// changes this object's state.
			row["FormFieldValues"] = DBHelper.WriteField(storeFieldDefinitionValues());
		}
		#endregion

		#region Delete
		public override void Delete(StoreInformation storeInformation)
		{
			if (!WebProject.IsReadOnly)
			{
				// Dependencies are checked when no store information is given or when it asks for
				// the check, and always before the base deletion; in a read-only project nothing
				// happens.
				if (storeInformation == null || storeInformation.MustCheckDependencies)
					WebProject.DependencyManager.CheckDependencies(this, DependencyCheckMode.BeforeDelete, storeInformation);
				base.Delete(storeInformation);
			}
		}
		#endregion
		

		#region Validation
		public override bool Validate(bool throwOnInvalid = true)
		{
			// The base result is ignored. The checks below throw on the first empty value,
			// whatever throwOnInvalid is, in this order: name, which is the subject, then address,
			// success URL, error URL, action URL and grid template.
			base.Validate(throwOnInvalid);

			if (String.IsNullOrEmpty(this.Name))
			{
				throw (new ValidationException(Resources.Str_WebFormAsset_EnterANameForTheForm));
			}

			if (String.IsNullOrEmpty(EMailAddress))
			{
				throw (new ValidationException(Resources.Str_WebFormAsset_EnterAnEmailAddress));
			}

			if (String.IsNullOrEmpty(SuccessPageUrl))
			{
				throw (new ValidationException(Resources.Str_WebFormAsset_EnterASuccessURL));
			}
			if (String.IsNullOrEmpty(ErrorPageUrl))
			{
				throw (new ValidationException(Resources.Str_WebFormAsset_EnterAnErrorURL));
			}

			if (String.IsNullOrEmpty(ActionUrl))
			{
				throw (new ValidationException(Resources.Str_WebFormAsset_EnterAScript));
			}

			if (String.IsNullOrEmpty(GridTemplateName))
			{
				throw (new ValidationException(Resources.Str_WebFormAsset_SelectATemplate));
			}
			return true;
		}
		#endregion
		#region Addition/Deletion of Elements
		public void AddElement(WebFormAssetElement element)
		{
			// List.Sort uses the element type's default comparison, so the list stays ordered
			// after each addition.
			_elements.Add(element);
			// Sort
			_elements.Sort();
		}

		public void DeleteElement(WebFormAssetElement element)
		{
			// Matches by ID rather than by reference and removes only the first match; an unknown
			// element is ignored.
			WebFormAssetElement foundElement = _elements.FirstOrDefault(e => e.ID == element.ID);
			if (foundElement != null)
			{
				_elements.Remove(foundElement);
			}
		}
		#endregion
		
		#region CopyFrom
		public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
		{
			// Copy basic
			base.CopyFrom(source, storeInformation);

			// Copy specifics
			if (this != source && source is WebFormAsset)
			{
				WebFormAsset info = (WebFormAsset)source;

				_actionUrl = info._actionUrl;
				_successPageUrl = info._successPageUrl;
				_errorPageUrl = info._errorPageUrl;

				_successPageUrlTarget = info._successPageUrlTarget;
				_successPageUrlNoFollow = info._successPageUrlNoFollow;
				_errorPageUrlTarget = info._errorPageUrlTarget;
				_errorPageUrlNoFollow = info._errorPageUrlNoFollow;

				_emailAddress = info._emailAddress;
				_emailSubject = info._emailSubject;
				_gridTemplateName = info._gridTemplateName;

				// Copy the fields themselves
				_elements = new List<WebFormAssetElement>();
				foreach (WebFormAssetElement element in info._elements)
				{
					WebFormAssetElement newElement = element.Clone(storeInformation) as WebFormAssetElement;
					if (newElement != null)
					{
						// Points the clone back to this form, not to the source form.
						newElement.Form = this;
						_elements.Add(newElement);
					}
				}
			}
		}
		#endregion

		#region Private implementation
		private void loadFieldDefinitionValues(string values)
		{
			if (!String.IsNullOrEmpty(values))
			{
				XmlDocument doc = XmlHelper.CreateDocument();
				// Invalid XML characters are removed before parsing. Parsing happens before the
				// Clear, so malformed XML throws while the existing elements are still intact.
				doc.LoadXml(NorvoFenXmlHelper.CleanInvalidXmlCharacters(values));

				_elements.Clear();

				// Option: Follow
				XmlNode parentNode = doc.SelectSingleNode("/fields");
				if (parentNode != null && parentNode.Attributes != null)
				{
					// The flags are read from attributes of the root fields element; this happens
					// only when that root exists.
					XmlHelper.ReadAttribute(out _successPageUrlNoFollow, parentNode.Attributes["SuccessPageUrlNoFollow"]);
					XmlHelper.ReadAttribute(out _errorPageUrlNoFollow, parentNode.Attributes["ErrorPageUrlNoFollow"]);
				}

				// Load the elements
				XmlNodeList nodes = doc.SelectNodes("/fields/field");
				if (nodes != null)
				{
					foreach (XmlNode node in nodes)
					{
						// Each field node becomes an element owned by this form.
						WebFormAssetElement element = new WebFormAssetElement(this);
						element.LoadValues(node);
						_elements.Add(element);
					}
				}
				// Sort
				_elements.Sort();
			}
		}

		/// <summary>
		/// Produces a fields root carrying both nofollow flags, with one field child per element in
		/// OrderPosition order.
		/// </summary>
		private string storeFieldDefinitionValues()
		{
			XmlDocument doc = XmlHelper.CreateDocument();
			XmlElement nodeFields = doc.CreateElement("fields");
			doc.AppendChild(nodeFields);

			// Option: Follow
			nodeFields.SetAttribute("SuccessPageUrlNoFollow", _successPageUrlNoFollow.ToString(CultureInfo.InvariantCulture));
			nodeFields.SetAttribute("ErrorPageUrlNoFollow", _errorPageUrlNoFollow.ToString(CultureInfo.InvariantCulture));

			// Create the elements themselves
			_elements.Sort((a, b) => a.OrderPosition.CompareTo(b.OrderPosition));
			int position = 0;
			foreach (WebFormAssetElement element in _elements)
			{
				element.OrderPosition = position; // Correct regardless of its previous value
				XmlElement nodeField = doc.CreateElement("field");
				element.StoreValues(nodeField);
				nodeFields.AppendChild(nodeField);
				++position;
			}

			return (doc.OuterXml);
		}
		#endregion

		#region ICloneableExtended implementation
		/// <summary>
		/// The clone belongs to the same web project and receives all fields through CopyFrom.
		/// </summary>
		public object Clone(StoreInformation storeInformation)
		{
			WebFormAsset clone = new WebFormAsset(WebProject);
			clone.CopyFrom(this, storeInformation);
			return (clone);
		}
		#endregion
	}
}
