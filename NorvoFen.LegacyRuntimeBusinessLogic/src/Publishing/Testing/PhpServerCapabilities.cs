/*
 * Holds the results of probing a PHP server (whether it was tested, its version string, its
 * extension list and whether PHP can write files) and checks them against a
 * PhpRequiredCapabilities built from a host. GetFulfillsPhpRequirements combines every check, and
 * HasAllExtensions calls HasExtension once per required name. State round-trips through a flat XML
 * form via SaveToXml and LoadFromXml. CopyFrom backs both the copy constructor and Clone and gives
 * the copy its own extension array. Two static factories build one set that fails the checks and
 * one that copies the minimum version and required extensions.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using System.Linq;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Testing
{
	public sealed class PhpServerCapabilities
	{
		public PhpServerCapabilities()
		{
		}

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="copyFrom"></param>
		public PhpServerCapabilities(PhpServerCapabilities copyFrom)
		{
			// CopyFrom reads from copyFrom directly, so a null argument throws a
			// NullReferenceException.
			CopyFrom(copyFrom);
		}

		public bool HasTestedPhpServer { get; internal set; }
		/// <summary>
		/// A null or empty version string counts as no PHP, whatever else was loaded.
		/// </summary>
		public bool HasPhpInstalled => !string.IsNullOrEmpty(PhpServerVersion);

		/// <summary>
		/// Convert string - 5.3.1-9~lucid0 to 5.3.1
		/// </summary>
		public Version NumericPhpServerVersion
		{
			get
			{
				// A version with no dot, such as "5", compares as 0.0.
				if(string.IsNullOrEmpty(PhpServerVersion) || PhpServerVersion.Split('.').Length<2)
					return new Version();
				var values = new List<string>();
				var split = PhpServerVersion.Split('.');
				foreach(var item in split)
				{
					int check;
					// Each part keeps its leading digits, so "5.3.1-9~lucid0" keeps "5", "3"
					// and "1", giving 5.3.1.
					var digits = int.TryParse(item, out check) ? item : new string(item.TakeWhile(char.IsDigit).ToArray());
					// Parts with no leading digits, such as "lucid", are dropped, which shifts
					// later parts left, so "5.x.3" becomes 5.3.
					if(int.TryParse(digits, out check))
						values.Add(digits);
				}
				// Version needs at least major and minor, so "5.beta" also falls back to 0.0.
				if(values.Count<2)
					return new Version();

				try
				{
					string stringVersion = string.Join(".", values.ToArray());
					return new Version(stringVersion);
				}
				catch(FormatException)
				{
					return new Version();
				}
			}
		}
		public string PhpServerVersion { get; internal set; }
		public string[] PhpExtensions { get; internal set; }
		public bool HasFileSystemWritePermissionsFromWithinPhp { get; internal set; }

		public bool GetFulfillsPhpRequirements(IRuntimeBusinessLogicHost host)
		{
			var requiredCapabilities = new PhpRequiredCapabilities(host);
			// The checks short-circuit in order, so the version is parsed only once a version
			// string exists, and the host's extensions are read only if every earlier check
			// passes.
			return HasTestedPhpServer
				&& HasPhpInstalled
				&& NumericPhpServerVersion>=requiredCapabilities.MinimumPhpVersion
				&& HasFileSystemWritePermissionsFromWithinPhp
				&& HasAllExtensions(host);
		}

		/// <summary>
		/// Does this Php server have all of the required extensions?
		/// </summary>
		/// <returns></returns>
		public bool HasAllExtensions(IRuntimeBusinessLogicHost host)
		{
			var requiredCapabilities = new PhpRequiredCapabilities(host);
			// A null or empty required list lets any server pass, even one with no extensions.
			if(requiredCapabilities.RequiredExtensions!=null && requiredCapabilities.RequiredExtensions.Length>0)
			{
				foreach(var requiredExtension in requiredCapabilities.RequiredExtensions)
				{
					if(!HasExtension(requiredExtension))
						return false;
				}
				return true;
			}

			//no requirements, so return true.
			return true;
		}

		internal bool HasExtension(string extension)
		{
			// With no extension list loaded, every lookup fails.
			if(PhpExtensions!=null && PhpExtensions.Length>0)
			{
				foreach(var phpExtension in PhpExtensions)
				{
					// The match ignores case, so "MySQL" satisfies a requirement for "mysql".
					if(string.Compare(phpExtension, extension, StringComparison.InvariantCultureIgnoreCase)==0)
						return true;
				}
				return false;
			}

			return false;
		}

		/// <summary>
		/// Return the DEBUG one, which sets everything up to fail.
		/// </summary>
		/// <param name="host"></param>
		/// <returns></returns>
		public static PhpServerCapabilities GetDebugSomeMissing(IRuntimeBusinessLogicHost host)
		{
			// No write permission alone makes GetFulfillsPhpRequirements return false. Only the
			// first required extension is listed, so HasAllExtensions fails whenever two or more
			// are required; a null or empty required list throws here.
			return new PhpServerCapabilities
			{
				PhpServerVersion = "5.1",
				HasTestedPhpServer = true,
				HasFileSystemWritePermissionsFromWithinPhp = false,
				PhpExtensions = new[] { new PhpRequiredCapabilities(host).RequiredExtensions[0] },
			};
		}

		/// <summary>
		/// Return the DEBUG one, which passes all requirements.
		/// </summary>
		/// <param name="host"></param>
		/// <returns></returns>
		public static PhpServerCapabilities GetAll(IRuntimeBusinessLogicHost host)
		{
			var requiredCapabilities = new PhpRequiredCapabilities(host);
			return new PhpServerCapabilities
			{
				HasTestedPhpServer = true,
				PhpServerVersion = requiredCapabilities.MinimumPhpVersion.ToString(),
				PhpExtensions = requiredCapabilities.RequiredExtensions == null
					? null
					: requiredCapabilities.RequiredExtensions.ToList().ToArray(),
				HasFileSystemWritePermissionsFromWithinPhp = true,
			};
		}

		/// <summary>
		/// Serialize from an XML string
		/// </summary>
		/// <param name="xml"></param>
		public void LoadFromXml(string xml)
		{
			if(!string.IsNullOrEmpty(xml))
			{
				XmlDocument doc = new XmlDocument();
				// With no resolver, external DTDs and entities are not fetched while parsing.
				doc.XmlResolver = null;
				doc.LoadXml(xml);
				// Only a top-level root element is read; any other document leaves every property
				// unchanged.
				XmlNode rootNode = doc.SelectSingleNode("root");
				if(rootNode!=null)
				{
					// A missing attribute reaches ConvertHelper as null, because readAttribute
					// returns null for it.
					HasTestedPhpServer = ConvertHelper.ToBoolean(readAttribute(rootNode, "hasTestedPhpServer"));
					HasFileSystemWritePermissionsFromWithinPhp = ConvertHelper.ToBoolean(readAttribute(rootNode,"canWrite"));
					PhpServerVersion = readAttribute(rootNode, "phpServerVersion");

					List<string> phpExtensions = new List<string>();
					// Only ext elements under exts count; without exts the result is an empty
					// array, not null.
					XmlNodeList list = rootNode.SelectNodes("exts/ext");
					if(list!=null)
					{
						foreach(XmlNode node in list)
						{
							// An ext element with no name attribute adds a null entry.
							phpExtensions.Add(readAttribute(node, "name"));
						}
					}
					PhpExtensions = phpExtensions.ToArray();
				}
			}
		}

		/// <summary>
		/// Serialize to an XML string
		/// </summary>
		/// <returns></returns>
		public string SaveToXml()
		{
			XmlDocument doc = new XmlDocument();
			XmlElement rootNode = doc.CreateElement("root");
			doc.AppendChild(rootNode);

			// bool.ToString writes "True" or "False".
			addAttribute(rootNode, "hasTestedPhpServer", HasTestedPhpServer.ToString());
			addAttribute(rootNode, "canWrite", HasFileSystemWritePermissionsFromWithinPhp.ToString());
			// A null version is saved as empty and loads back as "", so HasPhpInstalled stays
			// false.
			addAttribute(rootNode, "phpServerVersion", PhpServerVersion??string.Empty);

			// A null list and an empty list both write no exts element, and both load back as an
			// empty array.
			if(PhpExtensions!=null && PhpExtensions.Length>0)
			{
				XmlElement extRoot = doc.CreateElement("exts");
				rootNode.AppendChild(extRoot);
				foreach(string ext in PhpExtensions)
				{
					XmlElement extNode = doc.CreateElement("ext");
					extRoot.AppendChild(extNode);
					addAttribute(extNode, "name", ext);
				}
			}

			return doc.OuterXml;
		}

		/// <summary>
		/// CLone!
		/// </summary>
		/// <returns></returns>
		public PhpServerCapabilities Clone()
		{
			var clone = new PhpServerCapabilities();
			clone.CopyFrom(this);
			return clone;
		}

		/// <summary>
		/// Copy values
		/// </summary>
		/// <param name="other"></param>
		public void CopyFrom(PhpServerCapabilities other)
		{
			HasTestedPhpServer = other.HasTestedPhpServer;
			HasFileSystemWritePermissionsFromWithinPhp = other.HasFileSystemWritePermissionsFromWithinPhp;
			PhpServerVersion = other.PhpServerVersion;
			// The new array keeps later edits to one instance's array out of the other, though the
			// strings themselves are shared.
			PhpExtensions = other.PhpExtensions == null
				? null
				: other.PhpExtensions.ToList().ToArray();
		}

		private static void addAttribute(XmlNode node, string name, string value)
		{
			// OwnerDocument is null only for an XmlDocument, so attributes must go on nodes inside
			// a document.
			if (node.OwnerDocument == null)
				throw new ArgumentOutOfRangeException(nameof(node));
			XmlAttribute attr = node.OwnerDocument.CreateAttribute(name);
			attr.Value = value;
			// Nodes without an attribute collection, such as text nodes, get nothing, and no error
			// is raised.
			if(node.Attributes!=null)
			{
				node.Attributes.Append(attr);
			}
		}

		private static string readAttribute(XmlNode node, string name)
		{
			if (node.OwnerDocument == null)
				throw new ArgumentOutOfRangeException(nameof(node));
			if (node.Attributes == null)
				return null;

			// GetNamedItem matches names case-sensitively, so "CanWrite" would not be found.
			XmlNode attr = node.Attributes.GetNamedItem(name);
			if(attr!=null)
			{
				return attr.Value;
			}
			return null;
		}
	}
}
