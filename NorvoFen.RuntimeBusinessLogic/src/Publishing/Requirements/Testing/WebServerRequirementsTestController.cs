/*
 * Probes a publishing target for the PHP capabilities the required apps need. Test builds the
 * requirement list, then fills the result in one of two ways. For HostingClientEngine targets it
 * only copies in blank results. For other targets it may upload a file into each write folder and
 * chmod it. It then uploads a generated PHP page, fetches it over HTTP from the site address,
 * parses markers in the response and deletes the page. The per-instance GUID in _unique goes into
 * the page, and a response still containing it counts as no PHP version.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Publishing.Requirements.Apps;
using NorvoFen.RuntimeBusinessLogic.Publishing.Requirements.Php;
using NorvoFen.RuntimeBusinessLogic.Publishing.Testing;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using SyvaZa.Runtime.Main;
using SyvaZa.Runtime.Protocols.Base;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Logging;
using TordaLor.ClientRuntime;

namespace NorvoFen.RuntimeBusinessLogic.Publishing.Requirements.Testing
{
	public class WebServerRequirementsTestController
	{
		readonly IRuntimeBusinessLogicHost _host;
		readonly WebPublishingServer _publishingServer;
		/// <summary>
		/// One GUID per controller, written into the page and later searched for in the response,
		/// so the same instance must do both.
		/// </summary>
		readonly string _unique;
		readonly IWebRequestAbstractor _webRequestAbstractor;
		readonly IWwwAddressHolder _wwwAddressHolder;

		public WebServerRequirementsTestController(IRuntimeBusinessLogicHost host, WebPublishingServer publishingServer,
		                                           IWwwAddressHolder wwwAddressHolder, IWebRequestAbstractor webRequestAbstractor)
		{
			_publishingServer = publishingServer;
			_wwwAddressHolder = wwwAddressHolder;
			_webRequestAbstractor = webRequestAbstractor;
			_host = host;
			_unique = Guid.NewGuid().ToString();
		}

		public WebServerAvailableCapabilities Test(string serverFolder, BasePublishingEngine publishingEngine,
		                                           Cancelable cancelable)
		{
			WebServerRequiredCapabilities reqs = getRequiredCapabilities();
			WebServerAvailableCapabilities result = new WebServerAvailableCapabilities(reqs);
			doTest(serverFolder, publishingEngine, cancelable, reqs, result);

			return result;
		}

		internal static WebServerRequiredCapabilities GetRequiredCapabilities(IRuntimeBusinessLogicHost host)
		{
			// Only the host is used on this path; the null collaborators are not touched by
			// getRequiredCapabilities.
			return new WebServerRequirementsTestController(host, null, null, null).getRequiredCapabilities();
		}

		WebServerRequiredCapabilities getRequiredCapabilities()
		{
			// The requirement list comes entirely from RequiredAppsController for this host.
			RequiredAppsController dummyController = new RequiredAppsController(_host);
			WebServerRequiredAppCapability[] requiredApps = dummyController.GetRequiredApps();
			WebServerRequiredCapabilities result = new WebServerRequiredCapabilities();
			result.AppCapabilities.Clear();
			result.AppCapabilities.AddRange(requiredApps);
			return result;
		}

		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity",
			Justification = "Reviewed.")]
		void doTest(string serverFolder, BasePublishingEngine publishingEngine, Cancelable cancelable,
		            WebServerRequiredCapabilities reqs, WebServerAvailableCapabilities result)
		{
			// For hosting-client targets nothing is uploaded. The result takes a fresh blank copy
			// with HasTestedPhpServer false, so the formatter returns null for it.
			HostingClientEngine engine = publishingEngine.GetImplementation() as HostingClientEngine;
			if (engine != null)
			{
				result.CopyFrom(WebServerAvailableCapabilities.GetAll(getRequiredCapabilities()));
			}
			else
			{
				// Cancellation is checked only before folder setup and before the upload, not
				// during the fetch.
				CancelHelper.CheckThrowCancel(cancelable, null);

				createFoldersAndSetPermissions(reqs, serverFolder, publishingEngine);

				CancelHelper.CheckThrowCancel(cancelable, null);

				string wwwAddress = intelligentGetWwwAddress();
				// An invalid or empty address skips the upload, leaving the result untested.
				if (ProducerUrlHelper.IsValidUrl(wwwAddress))
				{
					using (
						ZetaTemporaryFileCreator tempFile = new ZetaTemporaryFileCreator(Guid.NewGuid() + ".php",
						                                                                  getPhpContent(reqs, serverFolder)))
					{
						SendFileInformation sendFileInfo = new SendFileInformation();
						sendFileInfo.Files.Add(new SingleSendFileInformation
						{
							LocalFilePath = tempFile.FilePath,
							RemoteFolderPath = _publishingServer.ServerFolder
						});
						publishingEngine.SendFile(sendFileInfo);

						try
						{
							// The URL is the site address plus the file name only, so the upload
							// folder has to be the one served at that address.
							string testUrl = ZlpPathHelper.CombineVirtual(wwwAddress, ZlpPathHelper.GetFileNameFromFilePath(tempFile.FilePath));
							string content = fetchFromUrl(testUrl);
							parseContent(result, content);
						}
						finally
						{
							// The page is removed even when fetching or parsing throws.
							RemoveFileInformation removeFileInfo = new RemoveFileInformation();
							removeFileInfo.RemoteFilePaths.Add(ZlpPathHelper.CombineVirtual(_publishingServer.ServerFolder, ZlpPathHelper.GetFileNameFromFilePath(tempFile.FilePath)));
							publishingEngine.RemoveFile(removeFileInfo);
						}
					}
				}
			}
		}

		void createFoldersAndSetPermissions(WebServerRequiredCapabilities capabilities, string serverFolder,
		                                    BasePublishingEngine publishingEngine)
		{
			// Engines without command execution skip this step entirely, so no chmod is sent.
			if (publishingEngine.Configuration.SupportsCommandExecution)
			{
				WebServerPhpWritePermission[] writePermissions = capabilities.PhpWritePermissions;
				foreach (WebServerPhpWritePermission writePermission in writePermissions)
				{
					// Runs once per entry, so a folder listed by two apps is handled twice.
					string fullRemoteFolderPath = makeFullRemoteFolderPath(serverFolder, writePermission.Folder);
					using (
						ZetaTemporaryFileCreator tempFile = new ZetaTemporaryFileCreator(Guid.NewGuid() + ".txt", Guid.NewGuid().ToString()))
					{
						SendFileInformation sendFileInfo = new SendFileInformation();
						sendFileInfo.Files.Add(new SingleSendFileInformation
						{
							LocalFilePath = tempFile.FilePath,
							RemoteFolderPath = fullRemoteFolderPath
						});
						// A small random text file is uploaded into the folder before the chmod
						// and removed afterwards.
						publishingEngine.SendFile(sendFileInfo);
                        
						try
						{
							ExecuteCommandInformation executeCommandInfo = new ExecuteCommandInformation();
							executeCommandInfo.Commands.Add(string.Format("SITE CHMOD 777 {0}", fullRemoteFolderPath));
							// The connection is closed after the chmod; the file removal in
							// finally still runs if the command fails.
							publishingEngine.ExecuteCommand(executeCommandInfo);

							publishingEngine.Close(new CloseInformation());
						}
						finally
						{
							RemoveFileInformation removeFileInfo = new RemoveFileInformation();
							removeFileInfo.RemoteFilePaths.Add(ZlpPathHelper.CombineVirtual(fullRemoteFolderPath, ZlpPathHelper.GetFileNameFromFilePath(tempFile.FilePath)));
							publishingEngine.RemoveFile(removeFileInfo);
						}
					}
				}
			}
		}

		static string makeFullRemoteFolderPath(string serverFolder, string folder)
		{
			// Joins the pieces under a leading "/", for example "/", serverFolder and "cache".
			return ZlpPathHelper.CombineVirtual("/", serverFolder, folder);
		}

		string intelligentGetWwwAddress()
		{
			return _wwwAddressHolder.WwwAddress;
		}

		void parseContent(WebServerAvailableCapabilities result, string content)
		{
			// Empty content, as left by a failed fetch, or content still containing the GUID,
			// marks the server tested but without a version. Extensions and the write flag are
			// left untouched in that case.
			if (string.IsNullOrEmpty(content) || content.Contains(_unique))
			{
				result.HasTestedPhpServer = true;
				result.PhpServerVersionRaw = null;
				return;
			}

			result.HasTestedPhpServer = true;
			// Example: "PHPVERSIONSTART_7.4.3_PHPVERSIONEND" gives "7.4.3". Extensions are read
			// only when a version was found; they are sorted, and none found gives null.
			Match versionMatch = Regex.Match(content, "PHPVERSIONSTART_(.*?)_PHPVERSIONEND");
			if (versionMatch.Success)
			{
				result.PhpServerVersionRaw = versionMatch.Groups[1].Value.Trim();
				System.Collections.Generic.List<string> extensionList = new System.Collections.Generic.List<string>();
				MatchCollection extMatches = Regex.Matches(content, "PHPEXTSTART_(.*?)_PHPEXTEND");
				foreach (Match match in extMatches)
				{
					if (match.Success)
					{
						extensionList.Add(match.Groups[1].Value.Trim());
					}
				}
				extensionList.Sort();
				result.PhpExtensions = extensionList.Count > 0 ? extensionList.ToArray() : null;
			}
			else
			{
				result.PhpServerVersionRaw = null;
			}
			// Set from any occurrence of the text "CANWRITE", including when no version marker
			// matched.
			result.HasFileSystemWritePermissionsFromWithinPhp = content.Contains("CANWRITE");
		}

		string getPhpContent(WebServerRequiredCapabilities capabilities, string serverFolder)
		{
			// The template's placeholders are filled with the GUID and the first write folder,
			// relative and absolute.
			string result = Resources.SR_PhpCheckPageHtml;
			// Only the first write-permission folder is put into the page. With none, an empty folder is used.
			string firstRelativeFolder = capabilities.PhpWritePermissions.Length > 0
				? capabilities.PhpWritePermissions[0].Folder
				: string.Empty;
			result = result.Replace("{Unique}", _unique);
			// Trailing slashes are trimmed from both folder forms.
			result = result.Replace("{RelativeFolderOnServer}", firstRelativeFolder.TrimEnd('/'));
			result = result.Replace("{AbsoluteFolderOnServer}",
			                        makeFullRemoteFolderPath(serverFolder, firstRelativeFolder).TrimEnd('/'));
			return result;
		}

		string fetchFromUrl(string url)
		{
			string result = string.Empty;
			// The request runs inside DoProxyProtect. A WebException is logged and swallowed,
			// leaving an empty string, which parseContent reads as tested without PHP. Other
			// exceptions propagate.
			_webRequestAbstractor.DoProxyProtect(delegate
				{
					try
					{
						HttpWebRequest request =
							(HttpWebRequest) WebRequest.Create(ProducerUrlHelper.MakePunycodeUrl(url));
						request.Method = "GET";
						IWebProxy webProxy = _webRequestAbstractor.WebProxy;
						if (webProxy != null)
						{
							request.Proxy = webProxy;
						}
						using (HttpWebResponse response = (HttpWebResponse) request.GetResponse())
						{
							Stream stream = response.GetResponseStream();
							if (stream != null)
							{
								// The body is decoded with the system default encoding, not the
								// charset from the response.
								using (var streamReader = new StreamReader(stream, Encoding.Default))
								{
									result = streamReader.ReadToEnd();
								}
							}
						}
					}
					catch (WebException ex)
					{
						LogCentral.Current.LogWarn("Ignoring web exception while checking for PHP.", ex);
					}
				});
			return result;
		}
	}
}
