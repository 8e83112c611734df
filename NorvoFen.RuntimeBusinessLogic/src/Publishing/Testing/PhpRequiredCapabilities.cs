/*
 * Loads the PHP requirements from requirements.xml in the host's widgets folder: the minimum
 * version, the required extensions, and the folders that need write permission. Loading happens at
 * most once per process, in the first constructor call, under a double-checked lock. The results
 * go into static fields, so every instance exposes the same values whatever host it was given. If
 * the file or its nodes are absent, the fields stay null and the minimum version reads as 0.0.
 */
#region

using System;
using System.Collections.Generic;
using System.Xml;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.AppHost;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Publishing.Testing
{
	public class PhpRequiredCapabilities
	{
		private static readonly object TypeLock = new object();
		/// <summary>
		/// Set before the file is read, so later constructors skip loading even if the first
		/// attempt threw.
		/// </summary>
		private static bool _everRead;
		private static string _phpMinimumVersion;
		private static string[] _requiredExtensions;
		private static PhpWritePermission[] _writePermissions;

		public PhpRequiredCapabilities(IRuntimeBusinessLogicHost host)
		{
			// The unlocked check avoids taking the lock once loading is done. The check inside the
			// lock stops two threads that raced past the first check from both loading.
			if (!_everRead)
			{
				lock (TypeLock)
				{
					if (!_everRead)
					{
						_everRead = true;

						// Only the host passed to the first constructor decides which file is
						// read.
						var requirementsFilePath = ZlpPathHelper.Combine(host.WidgetsFolder.FullName, "requirements.xml");

						if (ZlpIOHelper.FileExists(requirementsFilePath))
						{
							var doc = new XmlDocument();
							doc.Load(requirementsFilePath);

							var phpNode = doc.SelectSingleNode("/requirements/php");

							if (phpNode != null)
							{
								if (phpNode.Attributes != null)
								{
									var phpMinimumVersion = phpNode.Attributes["minimumVersion"];
									if (phpMinimumVersion != null)
									{
										_phpMinimumVersion = phpMinimumVersion.InnerText;
									}

									var phpRequiredComponents = phpNode.Attributes["extensions"];
									if (phpRequiredComponents != null)
									{
										// Splits on both commas and semicolons and then trims each
										// entry, so "curl; mbstring,gd" becomes curl, mbstring and
										// gd.
										var requiredComponents = new List<string>(phpRequiredComponents.InnerText.Split(',', ';'));
										for (int i = 0; i < requiredComponents.Count; i++)
										{
											requiredComponents[i] = requiredComponents[i].Trim();
										}
										_requiredExtensions = requiredComponents.ToArray();
									}
								}
							}

							// Read independently of the php element's attributes, so folders load
							// even when those attributes are absent.
							var ph_writePermissions = doc.SelectNodes("/requirements/php/writePermissions/writePermission");
							if (ph_writePermissions != null)
							{
								var writePermissions = new List<PhpWritePermission>();

								foreach (XmlNode writePermissionNode in ph_writePermissions)
								{
									if (writePermissionNode != null)
									{
										if (writePermissionNode.Attributes != null)
										{
											var folderPath = writePermissionNode.Attributes["folderPath"];

											writePermissions.Add(new PhpWritePermission {Folder = folderPath.InnerText});
										}
									}
								}

								_writePermissions = writePermissions.ToArray();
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
				if (!String.IsNullOrEmpty(_phpMinimumVersion))
				{
					// Parses the configured text, so "7.2" becomes 7.2. Text that is not a valid
					// version throws here.
					return new Version(_phpMinimumVersion);
				}
				else
				{
					// An unset minimum becomes 0.0, which every server version meets.
					return new Version();
				}
			}
		}

		public string[] RequiredExtensions
		{
			// Null when the file or its extensions attribute is missing.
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
				// Builds a new array on each read, with one backup location per write-permission
				// folder, in the same order.
				var backupLocations = new List<PhpBackupLocation>();

				foreach (var writePermission in _writePermissions)
				{
					backupLocations.Add(new PhpBackupLocation {Folder = writePermission.Folder});
				}

				return backupLocations.ToArray();
			}
		}
	}
}
