/*
 * Keeps the project's Active Directory import configurations, persisted as one XML string in the
 * project's dynamic settings under "ActiveDirectoryImportConfigurations". The constructor parses
 * that XML, builds one configuration per configuration node and sorts the list by name. Store
 * serialises the list back, or clears the setting when the list is empty. The selected
 * configuration is tracked only by its UniqueID, saved as an attribute on the root element, and is
 * resolved against the list on every read.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Zeta.EnterpriseLibrary.Common;

using NorvoFen.RuntimeBusinessLogic.Code.Template;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects.Settings
{
	public class ActiveDirectoryImportConfigurationCollection : List<ActiveDirectoryImportConfiguration>
	{
		private Guid _selectedConfigurationUniqueID;
		private readonly WebProjectSettings _settings;

		public ActiveDirectoryImportConfigurationCollection(WebProjectSettings settings)
		{
			_settings = settings;

			load();
		}

		#region FactoryNewConfiguration

		public ActiveDirectoryImportConfiguration FactoryNewConfiguration()
		{
			ActiveDirectoryImportConfiguration configuration = new ActiveDirectoryImportConfiguration(this);

			return configuration;
		}

		#endregion

		#region Add

		/// <summary>
		/// Hides List.Add but only forwards to it, so calls through a List&lt;T&gt; reference
		/// behave the same. Items added later are not re-sorted.
		/// </summary>
		public new void Add(ActiveDirectoryImportConfiguration item)
		{
			base.Add(item);
		}

		#endregion

		#region Find

		/// <summary>
		/// Case-insensitive match; returns the first hit in list order, or null.
		/// </summary>
		public ActiveDirectoryImportConfiguration GetByName(string name)
		{
			foreach (ActiveDirectoryImportConfiguration configuration in this)
			{
				if (String.Compare(name, configuration.Name, true) == 0)
				{
					return configuration;
				}
			}

			return null;
		}

		#endregion

		#region load, Store

		private void load()
		{

			string configurationsXml = ConvertHelper.ToString(_settings.DynamicSettings["ActiveDirectoryImportConfigurations"]);

			// Clearing first makes the list mirror exactly what the setting holds.
			this.Clear();

			if (!String.IsNullOrEmpty(configurationsXml))
			{
				XmlDocument doc = new XmlDocument();
				// Invalid XML characters are stripped before parsing so LoadXml does not reject
				// the stored text.
				doc.LoadXml(NorvoFenXmlHelper.CleanInvalidXmlCharacters(configurationsXml));

				XmlNode configurationsElem = doc.SelectSingleNode("/configurations");

				XmlHelper.ReadAttribute(out _selectedConfigurationUniqueID, configurationsElem.Attributes["selectedConfigurationUniqueID"]);

				XmlNodeList configurationNodes = doc.SelectNodes("/configurations/configuration");

				if (configurationNodes != null)
				{
					foreach (XmlNode configurationNode in configurationNodes)
					{
						ActiveDirectoryImportConfiguration configuration = new ActiveDirectoryImportConfiguration(this);

						configuration.Load(configurationNode);

						this.Add(configuration);
					}
				}
			}

			// Sorted by Name with culture-sensitive string comparison, and only at load time.
			this.Sort(delegate(ActiveDirectoryImportConfiguration a, ActiveDirectoryImportConfiguration b)
			{
				return a.Name.CompareTo(b.Name);
			});
		}

		internal void Store()
		{
			// An empty list sets the setting to null rather than writing an empty root, so the
			// selected ID is not kept either.
			if (Count <= 0)
			{
				_settings.DynamicSettings["ActiveDirectoryImportConfigurations"] = null;

				return;
			}

			XmlDocument doc = XmlHelper.CreateDocument();

			XmlElement configurationsElem = doc.CreateElement("configurations");

			doc.AppendChild(configurationsElem);

			configurationsElem.SetAttribute("selectedConfigurationUniqueID", _selectedConfigurationUniqueID.ToString());

			foreach (ActiveDirectoryImportConfiguration configuration in this)
			{
				XmlElement configurationElem = doc.CreateElement("configuration");

				configurationsElem.AppendChild(configurationElem);

				configuration.Store(configurationElem);
			}

			_settings.DynamicSettings["ActiveDirectoryImportConfigurations"] = doc.OuterXml;
		}

		#endregion

		public WebProjectSettings Settings
		{
			get { return _settings; }
		}

		public ActiveDirectoryImportConfiguration SelectedConfiguration
		{
			get
			{
				// Returns null when no item has the stored ID, which includes a cleared
				// (Guid.Empty) selection.
				return this.Find(delegate(ActiveDirectoryImportConfiguration o)
				{
					return o != null && o.UniqueID == _selectedConfigurationUniqueID;
				});
			}
			set
			{
				// Only the in-memory ID changes; it is persisted on the next Store.
				if (value == null)
				{
					_selectedConfigurationUniqueID = System.Guid.Empty;
				}
				else
				{
					_selectedConfigurationUniqueID = value.UniqueID;
				}
			}
		}
	}
}
