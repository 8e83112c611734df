/*
 * Probes a publishing target for the capabilities the host requires, mainly PHP support and PHP
 * write access. Test gets the required app capabilities. doTest then either grants everything for
 * a HostingClientEngine, or creates the write-permission folders, uploads a generated PHP page,
 * downloads it through the www address and parses marker strings in the response into the result.
 * The per-instance GUID in _unique is written into that page and searched for again when parsing,
 * so the same instance must build and parse the page. Remote test files are removed in finally
 * blocks even when a later step throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Logging;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Requirements.Apps;
using NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Requirements.Php;
using NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Testing;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PublishingSettings;
using TordaLor.ClientRuntime;
using SyvaZa.Runtime.Main;
using SyvaZa.Runtime.Protocols.Base;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Requirements.Testing
{
	public class WebServerRequirementsTestController
	{


		readonly IRuntimeBusinessLogicHost _host;
		readonly WebPublishingServer _publishingServer;
		/// <summary>
		/// Random per instance; it replaces {Unique} in the PHP page and is looked for again in the
		/// downloaded response.
		/// </summary>
		readonly string _unique;
		readonly IWebRequestAbstractor _webRequestAbstractor;
		readonly IWwwAddressHolder _wwwAddressHolder;



		public WebServerRequirementsTestController(IRuntimeBusinessLogicHost host, WebPublishingServer publishingServer, IWwwAddressHolder wwwAddressHolder, IWebRequestAbstractor webRequestAbstractor)
		{
			_publishingServer = publishingServer;
			_wwwAddressHolder = wwwAddressHolder;
			_webRequestAbstractor = webRequestAbstractor;
			_host = host;
			_unique = Guid.NewGuid().ToString();
		}

		public WebServerAvailableCapabilities Test(string serverFolder, BasePublishingEngine publishingEngine, Cancelable cancelable)
		{

			// first we see what we need
			WebServerRequiredCapabilities reqs = getRequiredCapabilities();
			// create empty result object
			WebServerAvailableCapabilities result = new WebServerAvailableCapabilities(reqs);

			doTest(serverFolder, publishingEngine, cancelable, reqs, result);

			return result;
		}

		internal static WebServerRequiredCapabilities GetRequiredCapabilities(IRuntimeBusinessLogicHost host)
		{
			// Only getRequiredCapabilities runs on this instance, and it uses just _host, so the
			// null server, address holder and request abstractor are never touched.
			return new WebServerRequirementsTestController(host, null, null, null).getRequiredCapabilities();
		}

		WebServerRequiredCapabilities getRequiredCapabilities()
		{
			RequiredAppsController ctrl = new RequiredAppsController(_host);
			WebServerRequiredAppCapability[] apps = ctrl.GetRequiredApps();

			WebServerRequiredCapabilities result = new WebServerRequiredCapabilities();
			// Cleared before AddRange so the list holds only the apps returned by
			// RequiredAppsController.
			result.AppCapabilities.Clear();
			result.AppCapabilities.AddRange(apps);

			return result;
		}

		void doTest(string serverFolder, BasePublishingEngine publishingEngine, Cancelable cancelable, WebServerRequiredCapabilities reqs, WebServerAvailableCapabilities result)
		{
			// A hosting client engine is treated as meeting every requirement, so no cancellation
			// check, folder creation or PHP upload happens in that case.
			HostingClientEngine cl = publishingEngine.GetImplementation() as HostingClientEngine;
			if (cl != null)
			{
				// Producer Hosting can fulfill everything
				result.CopyFrom(WebServerAvailableCapabilities.GetAll(getRequiredCapabilities()));
				return;
			}


			// Cancellation is checked before folder creation and again before the PHP upload.
			CancelHelper.CheckThrowCancel(cancelable);

			// create all needed folders first
			createFoldersAndSetPermissions(reqs, serverFolder, publishingEngine);

			CancelHelper.CheckThrowCancel(cancelable);

			// create a PHP test file:
			string url = intelligentGetWwwAddress();
			// Without a valid www address the page cannot be fetched, so the PHP test is skipped
			// and result keeps the values it was constructed with.
			if (ProducerUrlHelper.IsValidUrl(url))
			{
				// The GUID file name keeps repeated tests from colliding; the using disposes the
				// local copy only after the remote one has been removed.
				using (ZetaTemporaryFileCreator phpFile = new ZetaTemporaryFileCreator(Guid.NewGuid() + ".php", getPhpContent(reqs, serverFolder)))
				{
					//
					// send file
					//
					SendFileInformation sfi = new SendFileInformation();
					sfi.Files.Add(new SingleSendFileInformation
					{
						LocalFilePath = phpFile.FilePath,
						RemoteFolderPath = _publishingServer.ServerFolder
					});
					publishingEngine.SendFile(sfi);


					string finalUrl;
					string content;
					try
					{
						// fetch our file from the remote web server:
						finalUrl = ZlpPathHelper.CombineVirtual(url, ZlpPathHelper.GetFileNameFromFilePath(phpFile.FilePath));
						// fetchFromUrl returns an empty string on a web error, which parseContent
						// records as a tested server with no PHP version.
						content = fetchFromUrl(finalUrl);

						// evaluate content:
						parseContent(result, content);
					}
					finally
					{
						// remove file
						RemoveFileInformation rfi = new RemoveFileInformation();
						// Runs even if fetching or parsing throws, so the uploaded page is not
						// left on the server.
						rfi.RemoteFilePaths.Add(ZlpPathHelper.CombineVirtual(_publishingServer.ServerFolder, ZlpPathHelper.GetFileNameFromFilePath(phpFile.FilePath)));
						publishingEngine.RemoveFile(rfi);
					}
				}
			}
		}

		void createFoldersAndSetPermissions(WebServerRequiredCapabilities capabilities, string serverFolder, BasePublishingEngine publishingEngine)
		{
			// Folders are only created when the engine can execute commands; otherwise this method
			// does nothing.
			if (publishingEngine.Configuration.SupportsCommandExecution)
			{
				WebServerPhpWritePermission[] reqs = capabilities.PhpWritePermissions;

				foreach (WebServerPhpWritePermission item in reqs)
				{
					// to try to set rights, we need to know the full remote path
					string fullRemoteFolderPath = makeFullRemoteFolderPath(serverFolder, item.Folder);

					// create temporary file
					using (ZetaTemporaryFileCreator tmpFile = new ZetaTemporaryFileCreator(Guid.NewGuid().ToString() + ".txt", Guid.NewGuid().ToString()))
					{
						// copy file to folder to create the folder and test for write permissions
						SendFileInformation sfi = new SendFileInformation();
						sfi.Files.Add(new SingleSendFileInformation
						{
							LocalFilePath = tmpFile.FilePath,
							RemoteFolderPath = fullRemoteFolderPath
						});
						publishingEngine.SendFile(sfi);


						// command here
						// try to chmod
						// some FTP servers seem to allow "execution" even for FTP
						try
						{
							// chmod 777 <folder>
							ExecuteCommandInformation eci = new ExecuteCommandInformation();
							// The raw SITE CHMOD command goes through the engine; if it throws,
							// the finally below still runs and the exception then reaches the
							// caller.
							eci.Commands.Add(string.Format("SITE CHMOD 777 {0}", fullRemoteFolderPath));
							publishingEngine.ExecuteCommand(eci);
						}
						finally
						{
							// remove file
							RemoveFileInformation rfi = new RemoveFileInformation();
							rfi.RemoteFilePaths.Add(ZlpPathHelper.CombineVirtual(_publishingServer.ServerFolder, ZlpPathHelper.GetFileNameFromFilePath(tmpFile.FilePath)));
							publishingEngine.RemoveFile(rfi);
						}
					}
				}
			}
		}

		static string makeFullRemoteFolderPath(string serverFolder, string folder)
		{
			// Rooted at "/" so the result is an absolute virtual path made from the server folder
			// and the relative folder.
			return ZlpPathHelper.CombineVirtual("/", serverFolder, folder);
		}

		string intelligentGetWwwAddress()
		{
			return _wwwAddressHolder.WwwAddress;
		}

		void parseContent(WebServerAvailableCapabilities result, string content)
		{
			// An empty response, or one still containing the _unique token, marks the server as
			// tested but returns with a null version, so no extensions are read and the
			// write-permission flag is not assigned.
			if (string.IsNullOrEmpty(content) || content.Contains(_unique))
			{
				result.HasTestedPhpServer = true;
				result.PhpServerVersionRaw = null;
				return;
			}

			result.HasTestedPhpServer = true;
			// Non-greedy, so only the text up to the first _PHPVERSIONEND is taken; for example
			// "PHPVERSIONSTART_ 8.1.2 _PHPVERSIONEND" yields "8.1.2" after Trim.
			Match mv = Regex.Match(content, "PHPVERSIONSTART_(.*?)_PHPVERSIONEND");

			if (mv.Success)
			{
				result.PhpServerVersionRaw = mv.Groups[1].Value.Trim();

				List<string> extNames = new List<string>();
				// Extensions are read only when a version marker was found; each
				// PHPEXTSTART_..._PHPEXTEND pair adds one trimmed name.
				MatchCollection mcExt = Regex.Matches(content, "PHPEXTSTART_(.*?)_PHPEXTEND");
				foreach (Match me in mcExt)
				{
					if (me.Success)
					{
						extNames.Add(me.Groups[1].Value.Trim());
					}
				}
				extNames.Sort();
				// The names are sorted, and null is stored instead of an empty array when no
				// extension marker appears.
				result.PhpExtensions = extNames.Count > 0 ? extNames.ToArray() : null;
			}
			else
			{
				result.PhpServerVersionRaw = null;
			}

			// Assigned whenever the response was non-empty and lacked the token, whether or not a
			// version was found.
			result.HasFileSystemWritePermissionsFromWithinPhp = content.Contains("CANWRITE");
		}

		string getPhpContent(WebServerRequiredCapabilities capabilities, string serverFolder)
		{
			string phpHtml = Resources.SR_PhpCheckPageHtml;

			// Only the first write-permission folder goes into the page. With none, an empty folder
			// is used.
			string remoteFolder = capabilities.PhpWritePermissions.Length > 0 ? capabilities.PhpWritePermissions[0].Folder : string.Empty;

			// For a folder "data/" the relative path becomes "data"; the absolute path gets the
			// same trailing-slash trimming.
			string relativePath = remoteFolder.TrimEnd('/');
			string fullRemotePath = makeFullRemoteFolderPath(serverFolder, remoteFolder).TrimEnd('/');

			// Plain text replacement of the template placeholders; the {Unique} value is what
			// parseContent later searches for.
			phpHtml = phpHtml.Replace("{Unique}", _unique);
			phpHtml = phpHtml.Replace("{RelativeFolderOnServer}", relativePath);
			phpHtml = phpHtml.Replace("{AbsoluteFolderOnServer}", fullRemotePath);

			return phpHtml;
		}

		string fetchFromUrl(string url)
		{
			string result = string.Empty;

			// The request runs inside DoProxyProtect and writes the captured result variable, so
			// result stays empty when the request fails or returns no stream.
			_webRequestAbstractor.DoProxyProtect(delegate
				{
					// Only a WebException is logged and ignored; any other exception propagates
					// out of fetchFromUrl.
					try
					{
						// The URL is converted to Punycode first so hosts with non-ASCII
						// characters can be requested.
						HttpWebRequest req = (HttpWebRequest) WebRequest.Create(ProducerUrlHelper.MakePunycodeUrl(url));
						req.Method = "GET";

						// A proxy is only assigned when the abstractor supplies one; otherwise the
						// request keeps its default.
						IWebProxy proxy = _webRequestAbstractor.WebProxy;
						if (proxy != null)
						{
							req.Proxy = proxy;
						}

						using (HttpWebResponse resp = (HttpWebResponse) req.GetResponse())
						{
							Stream strm = resp.GetResponseStream();
							if (strm != null)
							{
								// Decoded with Encoding.Default; the markers parseContent looks
								// for are plain ASCII.
								using (StreamReader sr = new StreamReader(strm, Encoding.Default))
								{
									result = sr.ReadToEnd();
								}
							}
						}
					}
					catch (WebException ex)
					{
						// we catch them and continue
						LogCentral.Current.LogWarn("Ignoring web exception while checking for PHP.", ex);
					}
				});

			return result;
		}



	}
}
