/*
 * Holds the results of probing a web server for PHP: whether a probe ran, the raw version text,
 * the extension names and one write flag. It also exposes one per-app view for each required app.
 * Those views keep a reference back to this object and read its properties live. The probe results
 * round-trip through a small XML form. CopyFrom and Clone copy the results but rebuild the views
 * so they point at the new owner. The combined PHP check passes only when every app view passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Publishing.Requirements.Apps;
using NorvoFen.RuntimeBusinessLogic.Publishing.Requirements.Php;

namespace NorvoFen.RuntimeBusinessLogic.Publishing.Requirements.Testing
{
	public sealed class WebServerAvailableCapabilities
	{
		readonly WebServerRequiredCapabilities _reqs;

		public WebServerAvailableCapabilities(WebServerRequiredCapabilities reqs)
		{
			_reqs = reqs;
			// One view per required app, in list order, each given this object as owner.
			List<WebServerAvailableAppCapability> list = new List<WebServerAvailableAppCapability>();
			foreach (WebServerRequiredAppCapability cap in reqs.AppCapabilities)
			{
				list.Add(new WebServerAvailableAppCapability(cap.AppName, this, cap));
			}
			AvailableAppCapabilities = list.ToArray();
		}

		public WebServerAvailableAppCapability[] AvailableAppCapabilities { get; private set; }

		public bool HasTestedPhpServer { get; internal set; }

		public bool HasPhpInstalled
		{
			// Only checks that some version text was found; it does not need to parse.
			get { return !string.IsNullOrEmpty(PhpServerVersionRaw); }
		}

		public Version PhpServerVersion
		{
			get
			{
				// Example: "5.6.30-dev" splits into "5", "6" and "30-dev"; the last part is not an
				// integer and is dropped, giving 5.6. A lone "7" has fewer than two parts and
				// yields 0.0.
				if (string.IsNullOrEmpty(PhpServerVersionRaw) || PhpServerVersionRaw.Split(new[] { '.' }).Length < 2)
				{
					return new Version();
				}
				// Non-integer parts are dropped wherever they sit, so "5.x.3" becomes 5.3.
				List<string> parts = new List<string>();
				string[] potentialParts = PhpServerVersionRaw.Split(new[] { '.' });
				int number;
				foreach (string part in potentialParts)
				{
					if (int.TryParse(part, out number))
					{
						parts.Add(part);
					}
				}
				if (parts.Count < 2)
				{
					return new Version();
				}
				try
				{
					// A format failure while building the Version falls back to 0.0 instead of
					// throwing.
					string correctVersion = string.Join(".", parts.ToArray());
					return new Version(correctVersion);
				}
				catch (FormatException)
				{
					return new Version();
				}
			}
		}

		public string PhpServerVersionRaw { get; internal set; }

		public string[] PhpExtensions { get; internal set; }

		public bool HasFileSystemWritePermissionsFromWithinPhp { get; internal set; }

		public WebServerRequiredCapabilities Reqs
		{
			get { return _reqs; }
		}

		/// <summary>
		/// Empty input, or a document without a "root" element, leaves every property unchanged.
		/// Otherwise the extensions are always replaced, with an empty array when no ext nodes
		/// exist. The views are not rebuilt.
		/// </summary>
		public void LoadFromXml(string xml)
		{
			if (!string.IsNullOrEmpty(xml))
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(xml);
				XmlNode root = doc.SelectSingleNode("root");
				if (root != null)
				{
					HasTestedPhpServer =
						ConvertHelper.ToBoolean(readAttribute(root, "hasTestedPhpServer"));
					HasFileSystemWritePermissionsFromWithinPhp =
						ConvertHelper.ToBoolean(readAttribute(root, "canWrite"));
					// An absent attribute gives null, which HasPhpInstalled treats like an empty
					// string.
					PhpServerVersionRaw = readAttribute(root, "phpServerVersion");
					List<string> extList = new List<string>();
					XmlNodeList extNodeList = root.SelectNodes("exts/ext");
					if (extNodeList != null)
					{
						foreach (XmlNode extNode in extNodeList)
						{
							extList.Add(readAttribute(extNode, "name"));
						}
					}
					PhpExtensions = extList.ToArray();
				}
			}
		}

		/// <summary>
		/// Booleans are written with bool.ToString, so as "True"/"False". A null version is written
		/// as an empty string. The exts element appears only when at least one extension exists, so
		/// null extensions load back as an empty array.
		/// </summary>
		public string SaveToXml()
		{
			XmlDocument doc = new XmlDocument();
			XmlElement root = doc.CreateElement("root");
			doc.AppendChild(root);
			addAttribute(root, "hasTestedPhpServer", HasTestedPhpServer.ToString());
			addAttribute(root, "canWrite", HasFileSystemWritePermissionsFromWithinPhp.ToString());
			addAttribute(root, "phpServerVersion", PhpServerVersionRaw ?? string.Empty);
			if (PhpExtensions != null && PhpExtensions.Length > 0)
			{
				XmlElement xmlExts = doc.CreateElement("exts");
				root.AppendChild(xmlExts);
				foreach (string ext in PhpExtensions)
				{
					XmlElement xmlExt = doc.CreateElement("ext");
					xmlExts.AppendChild(xmlExt);
					addAttribute(xmlExt, "name", ext);
				}
			}
			return doc.OuterXml;
		}

		/// <summary>
		/// CopyFrom builds fresh per-app views, so the clone's views read from the clone as their
		/// owner.
		/// </summary>
		public WebServerAvailableCapabilities Clone()
		{
			// The clone shares the same Reqs object rather than a copy.
			WebServerAvailableCapabilities result = new WebServerAvailableCapabilities(Reqs);
			result.CopyFrom(this);
			return result;
		}

		internal bool HasExtension(string extension)
		{
			// Same case-insensitive invariant-culture match as the per-app view uses.
			if (PhpExtensions != null && PhpExtensions.Length > 0)
			{
				foreach (string e in PhpExtensions)
				{
					if (string.Compare(e, extension, StringComparison.InvariantCultureIgnoreCase) == 0)
					{
						return true;
					}
				}
				return false;
			}
			return false;
		}

		static void addAttribute(XmlNode node, string name, string value)
		{
			// Both XML helpers require the node to belong to a document. If the node has no
			// attribute collection, the attribute is silently not added.
			if (node.OwnerDocument == null)
			{
				throw new ArgumentOutOfRangeException("node");
			}
			XmlAttribute xmlAttribute = node.OwnerDocument.CreateAttribute(name);
			xmlAttribute.Value = value;
			if (node.Attributes != null)
			{
				node.Attributes.Append(xmlAttribute);
			}
		}

		/// <summary>
		/// Returns null when the node has no attributes or lacks this one.
		/// </summary>
		static string readAttribute(XmlNode node, string name)
		{
			if (node.OwnerDocument == null)
			{
				throw new ArgumentOutOfRangeException("node");
			}
			if (node.Attributes == null)
			{
				return null;
			}
			XmlNode namedItem = node.Attributes.GetNamedItem(name);
			if (namedItem != null)
			{
				return namedItem.Value;
			}
			return null;
		}

		/// <summary>
		/// The result has views for every required app but no probe data: HasTestedPhpServer is
		/// false and the version and extensions are null.
		/// </summary>
		public static WebServerAvailableCapabilities GetAll(WebServerRequiredCapabilities reqs)
		{
			WebServerAvailableCapabilities result = new WebServerAvailableCapabilities(reqs);
			return result;
		}

		public void CopyFrom(WebServerAvailableCapabilities other)
		{
			// The views are rebuilt from other's required list with this object as owner, while
			// this object's own Reqs field is left as it was.
			AvailableAppCapabilities = other.AvailableAppCapabilities == null
				? null
				: other.Reqs.AppCapabilities
					.Select(cap => new WebServerAvailableAppCapability(cap.AppName, this, cap))
					.ToArray();
			HasTestedPhpServer = other.HasTestedPhpServer;
			HasFileSystemWritePermissionsFromWithinPhp = other.HasFileSystemWritePermissionsFromWithinPhp;
			PhpServerVersionRaw = other.PhpServerVersionRaw;
			// The extensions are copied into a new array, so later edits to one object's array do
			// not show in the other.
			PhpExtensions = other.PhpExtensions == null
				                ? null
				                : new List<string>(other.PhpExtensions).ToArray();
		}

		public bool HasWritePermission(WebServerPhpWritePermission writePermission)
		{
			// Ignores the folder passed in and answers with the single flag.
			return HasFileSystemWritePermissionsFromWithinPhp;
		}

		public bool GetFulfillsPhpRequirements(IRuntimeBusinessLogicHost host)
		{
			// An empty app list passes; host is handed to each view.
			foreach (WebServerAvailableAppCapability apc in AvailableAppCapabilities)
			{
				if (!apc.GetFulfillsPhpRequirements(host))
				{
					return false;
				}
			}
			return true;
		}
	}
}
