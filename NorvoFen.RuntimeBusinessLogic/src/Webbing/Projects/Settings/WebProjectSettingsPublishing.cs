/*
 * Keeps a project's publishing settings in its SettingsDynamic store. The server configuration
 * goes in as XML under "publishingSettings" through Load and Store, and a dialog flag and the last
 * server-requirements check result are kept as separate values. Every write is skipped unless the
 * project's ReadOnlyMode is Writable, and every write ends with Flush. Getters that parse return
 * null when a value is missing or cannot be parsed.
 */
using System;
using System.Globalization;
using System.Xml;

using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings
{
	/// <summary>
	/// Container for all kinds of publishing settings
	/// </summary>
	public class WebProjectSettingsPublishing
	{
		private WebProject ats;

		public WebProjectSettingsPublishing(WebProject project)
		{
			this.ats = project;
		}


		public WebPublishingServer PublishingServer
		{
			get;
			set;
		}



		/// <summary>
		/// A null or empty string, or XML with no server node, leaves PublishingServer unchanged.
		/// It is not reset to null. The current path is tried first and the legacy path second.
		/// </summary>
		private void loadFromXml(string xml)
		{
			if(!(String.IsNullOrEmpty(xml)))
			{
				var xd = new XmlDocument();
				xd.LoadXml(xml);

				// new: server
				var node = xd.SelectSingleNode("/settings/server");
				if(node == null)
				{
					// legacy
					node = xd.SelectSingleNode("/settings/server/server");
				}
				if(node != null)
				{
					// The server is assigned only after Load returns, so an exception from Load
					// keeps the previous server.
					var server = new WebPublishingServer(this.ats);
					server.Load(node);
					this.PublishingServer = server;
				}
			}
		}



		/// <summary>
		/// Builds a settings root with a server child only when PublishingServer is set. With no
		/// server, the result is just an empty settings element.
		/// </summary>
		private string storeToXml()
		{
			var xd = new XmlDocument();
			var nodeSettings = xd.CreateElement("settings");
			xd.AppendChild(nodeSettings);

			if(this.PublishingServer != null)
			{
				var nodeServer = xd.CreateElement("server");

				this.PublishingServer.Store(nodeServer);

				nodeSettings.AppendChild(nodeServer);
			}

			return xd.OuterXml;
		}



		public void Load()
		{
			// The "as string" cast turns a missing or non-string value into null, which
			// loadFromXml treats as nothing to load.
			this.loadFromXml(this.ats.SettingsDynamic["publishingSettings"] as string);
		}

		public void Store()
		{
			// In any mode other than Writable the call does nothing and reports nothing.
			if(this.ats.ReadOnlyMode == ReadOnlyMode.Writable)
			{
				this.ats.SettingsDynamic["publishingSettings"] = this.storeToXml();
				this.ats.SettingsDynamic.Flush();
			}
		}

		public bool DidEverShowPublishDialogSuccessfully
		{
			get
			{
				return ConvertHelper.ToBoolean(this.ats.SettingsDynamic["DidEverShowPublishDialogSuccessfully"]);
			}
			set
			{
				if(this.ats.ReadOnlyMode == ReadOnlyMode.Writable)
				{
					this.ats.SettingsDynamic["DidEverShowPublishDialogSuccessfully"] = value;
					this.ats.SettingsDynamic.Flush();
				}
			}
		}

		private const string LastServerRequirementsCheckTimestampUtcKey = "LastServerRequirementsCheckTimestampUtc";
		private const string LastServerRequirementsCheckOutcomeKey = "LastServerRequirementsCheckOutcome";
		private const string LastServerRequirementsCheckOriginKey = "LastServerRequirementsCheckOrigin";
		private const string LastServerRequirementsCheckFingerprintKey = "LastServerRequirementsCheckFingerprint";

		public DateTime? LastServerRequirementsCheckUtc
		{
			get
			{
				var persisted = this.ats.SettingsDynamic[LastServerRequirementsCheckTimestampUtcKey] as string;
				DateTime parsed;

				// RoundtripKind keeps the Kind encoded by the "O" format, so a value written with
				// a trailing Z comes back as Utc. Null or malformed text yields null.
				if(!(DateTime.TryParse(persisted, CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind, out parsed)))
				{
					return null;
				}

				return parsed;
			}
		}

		public PublishingServerRequirementsCheckOutcome? LastServerRequirementsCheckOutcome
		{
			get
			{
				return tryParseEnum<PublishingServerRequirementsCheckOutcome>(this.ats.SettingsDynamic[LastServerRequirementsCheckOutcomeKey] as string);
			}
		}

		public PublishingServerRequirementsCheckOrigin? LastServerRequirementsCheckOrigin
		{
			get
			{
				return tryParseEnum<PublishingServerRequirementsCheckOrigin>(this.ats.SettingsDynamic[LastServerRequirementsCheckOriginKey] as string);
			}
		}

		public string LastServerRequirementsCheckFingerprint
		{
			get
			{
				return this.ats.SettingsDynamic[LastServerRequirementsCheckFingerprintKey] as string;
			}
		}

		public void StoreServerRequirementsCheckResult(PublishingServerRequirementsCheckOutcome outcome, PublishingServerRequirementsCheckOrigin origin, DateTime checkedUtc, string fingerprint)
		{
			if(this.ats.ReadOnlyMode != ReadOnlyMode.Writable)
			{
				return;
			}

			// The time is converted to UTC before being formatted, so a local time stored here is
			// read back as its UTC equivalent.
			this.ats.SettingsDynamic[LastServerRequirementsCheckTimestampUtcKey] = checkedUtc.ToUniversalTime().ToString("O", CultureInfo.InvariantCulture);
			// Enum values are stored by name and read back case-insensitively by tryParseEnum.
			this.ats.SettingsDynamic[LastServerRequirementsCheckOutcomeKey] = outcome.ToString();
			this.ats.SettingsDynamic[LastServerRequirementsCheckOriginKey] = origin.ToString();
			this.ats.SettingsDynamic[LastServerRequirementsCheckFingerprintKey] = fingerprint;
			this.ats.SettingsDynamic.Flush();
		}

		public void ClearServerRequirementsCheckResult()
		{
			if(this.ats.ReadOnlyMode != ReadOnlyMode.Writable)
			{
				return;
			}

			// Removes the four values written by StoreServerRequirementsCheckResult and then
			// flushes once.
			this.ats.SettingsDynamic.DeleteValue(LastServerRequirementsCheckTimestampUtcKey);
			this.ats.SettingsDynamic.DeleteValue(LastServerRequirementsCheckOutcomeKey);
			this.ats.SettingsDynamic.DeleteValue(LastServerRequirementsCheckOriginKey);
			this.ats.SettingsDynamic.DeleteValue(LastServerRequirementsCheckFingerprintKey);
			this.ats.SettingsDynamic.Flush();
		}

		/// <summary>
		/// Case-insensitive parse that returns null for null or unknown text. A numeric string such
		/// as "1" also parses, even if no member has that value.
		/// </summary>
		private static TEnum? tryParseEnum<TEnum>(string value)
			where TEnum : struct, Enum
		{
			TEnum parsed;
			if(!(Enum.TryParse(value, true, out parsed)))
			{
				return null;
			}

			return parsed;
		}
	}
}
