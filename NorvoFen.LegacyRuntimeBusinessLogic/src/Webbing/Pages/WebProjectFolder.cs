/*
 * Models a project folder as a special page that returns itself as its own ProjectFolder. Its
 * modify, build and publish dates are kept in the project's SettingsDynamic under keys built from
 * the folder's ID, not in fields of this object. The bad-URL address, target and no-follow flag go
 * through the page XML in a general element, and CheckLoadSettings runs before they are used.
 * PageItemInheritanceRootPageID is the one extra database column, read in Load and written in
 * Store(DataRow, ...), and CopyFrom and Clone carry all four extra fields along with the base page
 * data.
 */
using System;
using System.Data;
using System.Globalization;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UserManagement;
using System.Data.Common;

using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages
{
	public class WebProjectFolder : WebPage
	{
		private string _badUrlAddress;
		private bool _badUrlNofollow;
		private string _badUrlTarget;
		private int _pageItemInheritanceRootPageID;

		/// <summary>
		/// Sets the page type to ProjectFolder so the base page logic treats this page as a folder,
		/// and only code in this assembly can create one.
		/// </summary>
		internal WebProjectFolder(WebPageManager webPageManager)
			: base(webPageManager)
		{
			_type = PageType.ProjectFolder;
		}

		// ======
		// MEMBER PROPERTIES
		// ======

		public override WebProjectFolder ProjectFolder
		{
			get
			{
				return this;
			}
		}

		public WebProjectFolderStatistics Statistics
		{
			get
			{
				// Builds a new statistics object on every read, which runs its database queries
				// again each time.
				return new WebProjectFolderStatistics(this);
			}
		}

		public override string ProjectFolderName
		{
			get
			{
				return Name;
			}
		}

		// ======
		// READ-ONLY PROPERTIES
		// ======

		public override bool IsProjectFolder
		{
			get
			{
				return true;
			}
		}

		public override bool IsPage
		{
			get
			{
				return false;
			}
		}

		public bool BuildStateModified
		{
			// Write-only switch: true stamps ModifyDate with the current local time, and false
			// stamps BuildDate.
			set
			{
				if (value)
				{
					ModifyDate = DateTime.Now;
				}
				else
				{
					BuildDate = DateTime.Now;
				}
			}
		}

		public override DateTime ModifyDate
		{
			get
			{
				// Example: for folder ID 7 the key is ModifyDate_ProjectFolder_7, and the value is
				// kept in the project's settings, not in this object.
				return ConvertHelper.ToDateTime(WebProject.SettingsDynamic["ModifyDate_ProjectFolder_" + ID]);
			}
			set
			{
				WebProject.SettingsDynamic["ModifyDate_ProjectFolder_" + ID] = value;
			}
		}

		public DateTime BuildDate
		{
			get
			{
				return ConvertHelper.ToDateTime(WebProject.SettingsDynamic["BuildDate_ProjectFolder_" + ID]);
			}
			private set
			{
				WebProject.SettingsDynamic["BuildDate_ProjectFolder_" + ID] = value;
			}
		}

		public DateTime PublishDate
		{
			get
			{
				return ConvertHelper.ToDateTime(WebProject.SettingsDynamic["PublishDate_ProjectFolder_" + ID]);
			}
			set
			{
				WebProject.SettingsDynamic["PublishDate_ProjectFolder_" + ID] = value;
			}
		}

		/// <summary>
		/// example: "MyPage.aspx"
		/// </summary>
		public string BadUrlAddress
		{
			get
			{
				// CheckLoadSettings runs before every read and write of the bad-URL fields, so the
				// settings are loaded before a field is read or replaced.
				CheckLoadSettings();
				return _badUrlAddress;
			}
			set
			{
				CheckLoadSettings();
				_badUrlAddress = value;
			}
		}

		/// <summary>
		/// example: "_blank"
		/// </summary>
		public string BadUrlTarget
		{
			get
			{
				CheckLoadSettings();
				return _badUrlTarget;
			}
			set
			{
				CheckLoadSettings();
				_badUrlTarget = value;
			}
		}

		public bool BadUrlNoFollow
		{
			get
			{
				CheckLoadSettings();
				return _badUrlNofollow;
			}
			set
			{
				CheckLoadSettings();
				_badUrlNofollow = value;
			}
		}

		public int PageItemInheritanceRootPageID
		{
			get
			{
				return _pageItemInheritanceRootPageID;
			}
			set
			{
				_pageItemInheritanceRootPageID = value;
			}
		}

		// ======
		// MEMBER METHODS
		// ======

		public override void LoadValues(XmlNode root)
		{
			base.LoadValues(root);
			XmlNode generalElement = root.SelectSingleNode("general");
			// Without a general element or its attributes, the three bad-URL fields keep their
			// current values.
			if (generalElement != null && generalElement.Attributes != null)
			{
				XmlHelper.ReadAttribute(out _badUrlAddress, generalElement.Attributes["BadUrlAddress"]);
				XmlHelper.ReadAttribute(out _badUrlTarget, generalElement.Attributes["BadUrlTarget"]);
				XmlHelper.ReadAttribute(out _badUrlNofollow, generalElement.Attributes["BadUrlNoFollow"]);
			}
		}

		public override void StoreValues(XmlElement root)
		{
			// Makes sure the bad-URL fields hold their loaded values before they are written out.
			CheckLoadSettings();

			base.StoreValues(root);

			// Nothing is appended when root has no owner document, because the new element is
			// created from that document.
			if (root != null && root.OwnerDocument != null)
			{
				// <webXml>
				//	<general BadUrlAddress="" BadUrlTarget="" BadUrlNoFollow="" />
				// </webXml>

				XmlElement generalElement = root.OwnerDocument.CreateElement("general");
				root.AppendChild(generalElement);

				generalElement.SetAttribute("BadUrlAddress", _badUrlAddress);
				generalElement.SetAttribute("BadUrlTarget", _badUrlTarget);
				// Invariant culture writes True or False whatever the thread culture is.
				generalElement.SetAttribute("BadUrlNoFollow", _badUrlNofollow.ToString(CultureInfo.InvariantCulture));
			}
		}

		public override void Load(DataRow row)
		{
			base.Load(row);

			// Adds one column to what the base page loads, and Store(DataRow, ...) writes the same
			// column.
			DBHelper.ReadField(out _pageItemInheritanceRootPageID, row["PageItemInheritanceRootPageID"]);
		}

		protected override void Store(DataRow row, StoreInformation storeInformation)
		{
			base.Store(row, storeInformation);

			row["PageItemInheritanceRootPageID"] = DBHelper.WriteField(_pageItemInheritanceRootPageID);
		}

		public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
		{
			base.CopyFrom(source, storeInformation);
			// Skips the field copy when the source is this same object.
			if (!ReferenceEquals(this, source))
			{
				var webProjectFolder = source as WebProjectFolder;
				if (webProjectFolder != null)
				{
					_badUrlAddress = webProjectFolder._badUrlAddress;
					_badUrlTarget = webProjectFolder._badUrlTarget;
					_badUrlNofollow = webProjectFolder._badUrlNofollow;
					_pageItemInheritanceRootPageID = webProjectFolder._pageItemInheritanceRootPageID;
				}
			}
		}

		public override object Clone(StoreInformation storeInformation)
		{
			// Uses the same page manager, then CopyFrom copies the base page data and the four
			// folder fields.
			WebProjectFolder result = new WebProjectFolder(PageManager);
			result.CopyFrom(this, storeInformation);
			return result;
		}
	}
}
