/*
 * Reads the PHP requirements from requirements.xml in the host's widgets folder. It exposes the
 * minimum version, the required extensions and the required write folders, plus backup folders
 * derived from those folders. The parsed values live in static fields: the first instance created
 * in the process loads the file, and every later instance, whatever host it is given, reads the
 * cached values.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Testing
{
	public class PhpRequiredCapabilities
	{
		private static readonly object TypeLock = new object();

		/// <summary>
		/// This flag is set before parsing starts, so the file is read at most once per process.
		/// </summary>
		private static bool _everRead;
		private static string _phpMinimumVersion;
		private static string[] _requiredExtensions;
		private static PhpWritePermission[] _writePermissions;

		public PhpRequiredCapabilities(IRuntimeBusinessLogicHost host)
		{
			// Double-checked lock: the outer test skips locking once the file is loaded, and the
			// inner test stops a thread that waited on the lock from loading it again.
			if (!_everRead)
			{
				lock (TypeLock)
				{
					if (!_everRead)
					{
						_everRead = true;

						String requirementsFile = ZlpPathHelper.Combine(host.WidgetsFolder.FullName, "requirements.xml");
						// A missing file leaves every cached value null, which MinimumPhpVersion
						// reports as 0.0 and BackupLocations as an empty array.
						if (ZlpIOHelper.FileExists(requirementsFile))
						{
							XmlDocument doc = new XmlDocument();
							doc.Load(requirementsFile);

							XmlNode nodePhp = doc.SelectSingleNode("/requirements/php");
							if (nodePhp != null && nodePhp.Attributes != null)
							{
								XmlAttribute attributeMinimum = nodePhp.Attributes["minimumVersion"];
								if (attributeMinimum != null)
								{
									_phpMinimumVersion = attributeMinimum.InnerText;
								}
								var attributeExtensions = nodePhp.Attributes["extensions"];
								if (attributeExtensions != null)
								{
									// Example: "gd, curl;mbstring" becomes
									// {"gd","curl","mbstring"}. Empty entries, such as one from a
									// trailing comma, are kept as empty strings.
									var extensions = new List<String>(attributeExtensions.InnerText.Split(',', ';'));
									for (int i = 0; i < extensions.Count; i++)
									{
										extensions[i] = extensions[i].Trim();
									}
									_requiredExtensions = extensions.ToArray();
								}
							}

							XmlNodeList nodePermissions = doc.SelectNodes("/requirements/php/writePermissions/writePermission");
							if (nodePermissions != null)
							{
								var permissions = new List<PhpWritePermission>();
								foreach (XmlNode nodePermission in nodePermissions)
								{
									if (nodePermission != null && nodePermission.Attributes != null)
									{
										XmlAttribute attributeFolder = nodePermission.Attributes["folderPath"];
										permissions.Add(new PhpWritePermission { Folder = attributeFolder.InnerText });
									}
								}
								_writePermissions = permissions.ToArray();
							}
						}
					}
				}
			}
		}

		public Version MinimumPhpVersion
		{
			get
			{
				return !String.IsNullOrEmpty(_phpMinimumVersion) ? 
						new Version(_phpMinimumVersion) : 
						new Version();
			}
		}

		public string[] RequiredExtensions
		{
			get { return _requiredExtensions; }
		}

		public PhpWritePermission[] WritePermissions
		{
			get { return _writePermissions; }
		}

		public PhpBackupLocation[] BackupLocations
		{
			get
			{
				var result = new List<PhpBackupLocation>();
				// With no write permissions loaded, this returns an empty array instead of null.
				foreach (PhpWritePermission p in _writePermissions ?? new PhpWritePermission[0])
				{
					result.Add(new PhpBackupLocation { Folder = p.Folder });
				}
				return result.ToArray();
			}
		}
	}
}
