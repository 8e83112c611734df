#region Using directives

using System;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Pages
{
/// <summary>
/// A project folder is stored as a page of type ProjectFolder, and it is its own project folder.
/// </summary>
public class WebProjectFolder : WebPage
{
	#region Fields

	private string _badUrlAddress;

	private bool _badUrlNofollow;

	private string _badUrlTarget;

	#endregion

	/// <summary>
	/// Initializes a new instance of the WebProjectFolder class.
	/// </summary>
	internal WebProjectFolder(WebPageManager webPageManager)
		: base(webPageManager)
	{
		this._type = PageType.ProjectFolder;
	}

	#region Properties

	public override WebProjectFolder ProjectFolder => this;

	/// <summary>
	/// Gets the statistics.
	/// </summary>
	/// <value>The statistics.</value>
	public WebProjectFolderStatistics Statistics => new WebProjectFolderStatistics(this);

	public override bool IsProjectFolder => true;

	public override bool IsPage => false;

	/// <summary>
	/// Setting true stamps the modify date and setting false stamps the build date, both with the
	/// local time.
	/// </summary>
	public bool BuildStateModified {
		set {
			if (value) {
				this.ModifyDate = DateTime.Now;
			}
			else {
				this.BuildDate = DateTime.Now;
			}
		}
	}

	/// <summary>
	/// Gets or sets a value.
	/// </summary>
	public override DateTime ModifyDate {
		// These dates are kept in the project's dynamic settings, keyed by folder ID, rather than
		// on the folder record.
		get =>
			ConvertHelper.ToDateTime(
				this.WebProject.SettingsDynamic["ModifyDate_ProjectFolder_" + this.ID]);
		set => this.WebProject.SettingsDynamic["ModifyDate_ProjectFolder_" + this.ID] = value;
	}

	/// <summary>
	/// Gets or sets a value.
	/// </summary>
	public DateTime BuildDate {
		get =>
			ConvertHelper.ToDateTime(
				this.WebProject.SettingsDynamic["BuildDate_ProjectFolder_" + this.ID]);
		private set => this.WebProject.SettingsDynamic["BuildDate_ProjectFolder_" + this.ID] = value;
	}

	/// <summary>
	/// Gets or sets a value.
	/// </summary>
	public DateTime PublishDate {
		get =>
			ConvertHelper.ToDateTime(
				this.WebProject.SettingsDynamic["PublishDate_ProjectFolder_" + this.ID]);
		set => this.WebProject.SettingsDynamic["PublishDate_ProjectFolder_" + this.ID] = value;
	}

	/// <summary>
	/// Gets or sets a value.
	/// </summary>
	public string BadUrlAddress {
		get {
			// The bad-URL values load lazily, so every access first makes sure the settings are
			// loaded.
			this.CheckLoadSettings();
			return this._badUrlAddress;
		}
		set {
			this.CheckLoadSettings();
			this._badUrlAddress = value;
		}
	}

	/// <summary>
	/// Gets or sets a value.
	/// </summary>
	public string BadUrlTarget {
		get {
			this.CheckLoadSettings();
			return this._badUrlTarget;
		}
		set {
			this.CheckLoadSettings();
			this._badUrlTarget = value;
		}
	}

	/// <summary>
	/// Gets or sets a value.
	/// </summary>
	public bool BadUrlNoFollow {
		get {
			this.CheckLoadSettings();
			return this._badUrlNofollow;
		}
		set {
			this.CheckLoadSettings();
			this._badUrlNofollow = value;
		}
	}

	#endregion

	#region Methods

	/// <summary>
	/// Loads the values.
	/// </summary>
	public override void LoadValues(XmlNode root)
	{
		base.LoadValues(root);

		// General
		var node = root.SelectSingleNode("general");
		if (node?.Attributes != null)
		{
			XmlHelper.ReadAttribute(out this._badUrlAddress, node.Attributes["BadUrlAddress"]);
			XmlHelper.ReadAttribute(out this._badUrlTarget, node.Attributes["BadUrlTarget"]);
			XmlHelper.ReadAttribute(out this._badUrlNofollow, node.Attributes["BadUrlNoFollow"]);
		}
	}

	/// <summary>
	/// Stores the values.
	/// </summary>
	public override void StoreValues(XmlElement root)
	{
		// Settings are loaded before writing so that values never loaded are not saved as empty.
		this.CheckLoadSettings();
		base.StoreValues(root);

		// General
		if (root?.OwnerDocument != null)
		{
			var node = root.OwnerDocument.CreateElement("general");
			root.AppendChild(node);
			node.SetAttribute("BadUrlAddress", this._badUrlAddress);
			node.SetAttribute("BadUrlTarget", this._badUrlTarget);
			node.SetAttribute(
				"BadUrlNoFollow", 
				this._badUrlNofollow.ToString(
					System.Globalization.CultureInfo.InvariantCulture));
		}
	}

	/// <summary>
	/// Copies the state of another instance.
	/// </summary>
	public override void CopyFrom(WebObjectBase source, StoreInformation storeInformation)
	{
		base.CopyFrom(source, storeInformation);

		// The identity check skips copying the bad-URL fields when a folder copies onto itself.
		if (!ReferenceEquals(this, source)
			&& source is WebProjectFolder folder) {
			this._badUrlAddress = folder._badUrlAddress;
			this._badUrlTarget = folder._badUrlTarget;
			this._badUrlNofollow = folder._badUrlNofollow;
		}
	}

	/// <summary>
	/// Clones this instance.
	/// </summary>
	/// <returns>A cloned instance.</returns>
	public override object Clone(StoreInformation storeInformation) 
	{
		WebProjectFolder copy = new WebProjectFolder(this.PageManager);
		copy.CopyFrom(this, storeInformation);
		return copy;
	}

	#endregion
}
}
