/*
 * Checks a publishing target for PHP. It uploads a generated PHP page, requests that page through
 * the site's public address, and parses markers in the response into a PhpServerCapabilities
 * object. Before the upload, on targets that support command execution, each required write folder
 * receives a temporary file and a chmod command. Every uploaded file is removed in a finally block
 * after use. Engines whose implementation is a HostingClientEngine skip all of this and copy
 * capabilities obtained through the host.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Logging;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PublishingSettings;
using TordaLor.ClientRuntime;
using SyvaZa.Runtime.Main;
using SyvaZa.Runtime.Protocols.Base;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Testing
{
	public class PhpTestController

	{
		private readonly WebPublishingServer _publishingServer;
		/// <summary>
		/// A fresh GUID for each controller. It replaces {Unique} in the page, and a response that
		/// still contains it is read as having no PHP version.
		/// </summary>
		private readonly string _unique;
		private readonly IWebRequestAbstractor _webRequestAbstractor;
		private readonly IWwwAddressHolder _wwwAddressHolder;

		public PhpTestController(WebPublishingServer publishingServer, IWwwAddressHolder wwwAddressHolder,
								 IWebRequestAbstractor webRequestAbstractor)
		{
			_publishingServer = publishingServer;
			_wwwAddressHolder = wwwAddressHolder;
			_webRequestAbstractor = webRequestAbstractor;
			_unique = Guid.NewGuid().ToString();
		}

		public PhpServerCapabilities Test(string serverFolder, BasePublishingEngine publishingEngine, Cancelable cancelable)
		{
			PhpServerCapabilities result = new PhpServerCapabilities();
			HostingClientEngine clientEngine = publishingEngine.GetImplementation() as HostingClientEngine;
			if (clientEngine != null)
			{
				result.CopyFrom(PhpServerCapabilities.GetAll(_webRequestAbstractor.Host));
			}
			else
			{
				checkThrowCancel(cancelable);
				createFoldersAndSetPermissions(serverFolder, publishingEngine);

				checkThrowCancel(cancelable);

				// If the address is not a valid URL, nothing is uploaded and the result is
				// returned as newly constructed.
				string wwwAddress = intelligentGetWwwAddress();
				if (ProducerUrlHelper.IsValidUrl(wwwAddress))
				{
					// The page gets a GUID name ending in .php, and that one name builds both its
					// URL and the remote path used to remove it.
					using (var tempFile = new ZetaTemporaryFileCreator(
						Guid.NewGuid() + ".php", getPhpContent(serverFolder)))
					{
						var fileInformation = new SendFileInformation();
						fileInformation.Files.Add(
							new SingleSendFileInformation
							{
								LocalFilePath = tempFile.FilePath,
								RemoteFolderPath = _publishingServer.ServerFolder
							});
						publishingEngine.SendFile(fileInformation);
						try
						{
							// Example: an address ending "/site" and the file "abc.php" give a URL
							// ending "/site/abc.php".
							string urlToPhpDocument = ZlpPathHelper.CombineVirtual(wwwAddress,
							                                                       ZlpPathHelper.GetFileNameFromFilePath(
							                                                       	tempFile.FilePath));
							string content = fetchFromUrl(urlToPhpDocument);
							parseContent(result, content);
						}
						finally
						{
							var removeFileInformation = new RemoveFileInformation();
							removeFileInformation.RemoteFilePaths.Add(ZlpPathHelper.CombineVirtual(_publishingServer.ServerFolder,
																				ZlpPathHelper.GetFileNameFromFilePath(tempFile.FilePath)));
							publishingEngine.RemoveFile(removeFileInformation);
						}
					}
				}
			}

			return result;
		}

		private void createFoldersAndSetPermissions(string serverFolder, BasePublishingEngine publishingEngine)
		{
			if (publishingEngine.Configuration.SupportsCommandExecution)
			{
				PhpWritePermission[] writePermissions =
					new PhpRequiredCapabilities(_webRequestAbstractor.Host).WritePermissions;

				foreach (PhpWritePermission writePermission in writePermissions)
				{
					string remoteFolder = makeFullRemoteFolderPath(serverFolder, writePermission.Folder);

					using (var tempFile = new ZetaTemporaryFileCreator(Guid.NewGuid() + ".txt", Guid.NewGuid().ToString()))
					{
						var fileInformation = new SendFileInformation();
						fileInformation.Files.Add(
							new SingleSendFileInformation { LocalFilePath = tempFile.FilePath, RemoteFolderPath = remoteFolder });
						publishingEngine.SendFile(fileInformation);
						try
						{
							var commandInformation = new ExecuteCommandInformation();
							// SITE CHMOD is the FTP site command for changing permissions; mode
							// 777 gives read, write and execute to owner, group and others.
							commandInformation.Commands.Add(String.Format("SITE CHMOD 777 {0}", remoteFolder));
							publishingEngine.ExecuteCommand(commandInformation);
							publishingEngine.Close(new CloseInformation());
						}
						finally
						{
							var removeFileInformation = new RemoveFileInformation();
							removeFileInformation.RemoteFilePaths.Add(ZlpPathHelper.CombineVirtual(_publishingServer.ServerFolder,
																				ZlpPathHelper.GetFileNameFromFilePath(tempFile.FilePath)));
							publishingEngine.RemoveFile(removeFileInformation);
						}
					}
				}
			}
		}

		private static string makeFullRemoteFolderPath(string serverFolder, string folder)
		{
			// Example: server folder "www" and folder "data" give a path rooted at "/", such as
			// "/www/data".
			return ZlpPathHelper.CombineVirtual("/", serverFolder, folder);
		}

		private string intelligentGetWwwAddress()
		{
			return _wwwAddressHolder.WwwAddress;
		}

		private string fetchFromUrl(string url)
		{
			string result = String.Empty;
			// A WebException, such as one raised for an HTTP error status, is logged and
			// swallowed. The caller then gets an empty string, which parseContent records as a
			// tested server with no version.
			_webRequestAbstractor.DoProxyProtect(() =>
			{
				try
				{
					HttpWebRequest request = (HttpWebRequest) WebRequest.Create(url);
					request.Method = "GET";
					IWebProxy proxy = _webRequestAbstractor.WebProxy;
					// Only a non-null proxy from the abstractor replaces the request's default
					// proxy.
					if (proxy != null)
					{
						request.Proxy = proxy;
					}
					using (HttpWebResponse response = (HttpWebResponse) request.GetResponse())
					{
						Stream myStream = response.GetResponseStream();
						if (myStream != null)
						{
							// The body is decoded with Encoding.Default, not with the charset
							// declared by the response.
							using (StreamReader myStreamReader = new StreamReader(myStream, Encoding.Default))
							{
								result = myStreamReader.ReadToEnd();
							}
						}
					}
				}
				catch (WebException we)
				{
					LogCentral.Current.LogWarn("Ignoring web exception while checking for PHP.", we);
				}
			});
			return result;
		}

		private void parseContent(PhpServerCapabilities result, string content)
		{
			// Both outcomes mark the server as tested but leave the version null, so none of the
			// later markers are read.
			if (String.IsNullOrEmpty(content) || content.Contains(_unique))
			{
				result.HasTestedPhpServer = true;
				result.PhpServerVersion = null;
				return;
			}

			result.HasTestedPhpServer = true;

			// The match is lazy, so "PHPVERSIONSTART_ 7.4.3 _PHPVERSIONEND" yields "7.4.3" after
			// trimming.
			Match matchServerVersion = Regex.Match(content, @"PHPVERSIONSTART_(.*?)_PHPVERSIONEND");
			if (matchServerVersion.Success)
			{
				result.PhpServerVersion = matchServerVersion.Groups[1].Value.Trim();

				string extensions = content;
				var extensionsList = new List<String>();

				// Example: markers for gd and curl give the sorted array {"curl","gd"}. With no
				// markers, PhpExtensions is left null.
				MatchCollection matchExtensions = Regex.Matches(extensions, @"PHPEXTSTART_(.*?)_PHPEXTEND");
				foreach (Match match in matchExtensions)
				{
					if (match.Success)
					{
						extensionsList.Add(match.Groups[1].Value.Trim());
					}
				}
				extensionsList.Sort();
				result.PhpExtensions = extensionsList.Count > 0
				                       	? extensionsList.ToArray()
				                       	: null;
			}
			else
			{
				result.PhpServerVersion = null;
			}

			// Write access is judged by the bare substring CANWRITE anywhere in the response,
			// whether or not the version matched.
			result.HasFileSystemWritePermissionsFromWithinPhp = content.Contains("CANWRITE");
		}

		private string getPhpContent(string serverFolder)
		{
			var result = Resources.SR_PhpCheckPageHtml;

			// Only the first required write folder goes into the page. The placeholders receive it
			// as a relative path and as an absolute server path, each without a trailing slash.
			string relativeFolder = new PhpRequiredCapabilities(_webRequestAbstractor.Host).WritePermissions[0].Folder;

			result = result.Replace("{Unique}", _unique);
			result = result.Replace("{RelativeFolderOnServer}", relativeFolder.TrimEnd('/'));
			result = result.Replace("{AbsoluteFolderOnServer}", makeFullRemoteFolderPath(serverFolder, relativeFolder).TrimEnd('/'));

			return result;
		}

		private static void checkThrowCancel(Cancelable c)
		{
			CancelHelper.CheckThrowCancel(c);
		}
	}
}
