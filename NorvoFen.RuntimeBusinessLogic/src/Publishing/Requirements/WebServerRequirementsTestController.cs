/*
 * Finds out what the target web server offers for the project's PHP apps. For the hosting-client
 * engine it only creates the required write folders and returns an untested result. For other
 * engines it creates the folders and sets their permissions, uploads a generated PHP page, fetches
 * it over HTTP through the site's web address, and reads markers from the response into the
 * result. The uploaded page is removed afterwards. The unique token is made once per controller
 * and is used both in the generated page and when the response is read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Publishing.ProducerHosting;
using NorvoFen.RuntimeBusinessLogic.Publishing.Requirements;
using NorvoFen.RuntimeBusinessLogic.Publishing.Testing;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using TordaLor.ClientRuntime;
using SyvaZa.Runtime.Main;
using SyvaZa.Runtime.Protocols.Base;
using ZetaShortPaths;
using Ralvenor.VoyagerLibrary.Common.IO;

namespace NorvoFen.RuntimeBusinessLogic.Publishing.Requirements;

public class WebServerRequirementsTestController
{
    /// <summary>
    /// The token is written into the PHP page. A response that still contains it is read as having
    /// no PHP version.
    /// </summary>
    private readonly string _unique;

    private WebPublishingServer _publishingServer;

    private IWwwAddressHolder _wwwAddressHolder;

    private IWebRequestAbstractor _webRequestAbstractor;

    public WebServerRequirementsTestController(WebPublishingServer publishingServer, IWwwAddressHolder wwwAddressHolder, IWebRequestAbstractor webRequestAbstractor)
    {
        _publishingServer = publishingServer;
        _wwwAddressHolder = wwwAddressHolder;
        _webRequestAbstractor = webRequestAbstractor;
        _unique = Guid.NewGuid().ToString();
    }

    /// <summary>
    /// The result starts with one app capability for each requirement and is then filled in place.
    /// If there is no web project, the requirements are null and the app list is empty.
    /// </summary>
    public async Task<WebServerAvailableCapabilities> TestAsync(string serverFolder, BasePublishingEngine publishingEngine, Cancelable cancelable, CancellationToken cancellationToken = default(CancellationToken))
    {
        PhpRequiredCapabilities reqs = getRequiredCapabilities();
        WebServerAvailableCapabilities result = new WebServerAvailableCapabilities(reqs);
        await doTestAsync(serverFolder, publishingEngine, cancelable, reqs, result, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        return result;
    }

    private PhpRequiredCapabilities? getRequiredCapabilities()
    {
        if (_publishingServer?.WebProject != null)
        {
            return new PhpRequiredCapabilities(_publishingServer.WebProject);
        }
        return null;
    }

    private async Task doTestAsync(string serverFolder, BasePublishingEngine publishingEngine, Cancelable cancelable, PhpRequiredCapabilities reqs, WebServerAvailableCapabilities result, CancellationToken cancellationToken)
    {
        // The hosting path skips the HTTP test. The result is replaced by a fresh instance, so
        // HasTestedPhpServer stays false and no version or extensions are set.
        if (publishingEngine?.GetImplementation() is HostingClientEngine)
        {
            CancelHelper.CheckThrowCancel(cancelable);
            cancellationToken.ThrowIfCancellationRequested();
            await createFoldersForProducerHostingAsync(reqs, serverFolder, publishingEngine, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            result.CopyFrom(WebServerAvailableCapabilities.GetAll(getRequiredCapabilities()));
            return;
        }
        // Cancellation is checked between the slow steps, so a stop request takes effect before
        // the next upload or request.
        CancelHelper.CheckThrowCancel(cancelable);
        cancellationToken.ThrowIfCancellationRequested();
        await createFoldersAndSetPermissionsAsync(reqs, serverFolder, publishingEngine, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
        CancelHelper.CheckThrowCancel(cancelable);
        string wwwAddress = intelligentGetWwwAddress();
        // An invalid address throws before anything is uploaded.
        if (!ProducerUrlHelper.IsValidUrl(wwwAddress))
        {
            throw new Exception("Web-Adresse '" + wwwAddress + "' ist ungültig.");
        }
        // The page gets a GUID file name so it cannot clash with existing files. The local
        // temporary file is deleted when the using block ends.
        using (ZetaTemporaryFileCreator tfc = new ZetaTemporaryFileCreator(Guid.NewGuid().ToString() + ".php", getPhpContent(reqs, serverFolder)))
        {
            SendFileInformation value = new SendFileInformation();
            value.Files.Add(new SingleSendFileInformation
            {
                LocalFilePath = tfc.FilePath,
                RemoteFolderPath = _publishingServer.ServerFolder
            });
            await publishingEngine.SendFileAsync(value, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            // The finally block removes the remote page even when the fetch or the parse throws.
            try
            {
                // The URL is the web address plus the page's file name, so the web address must
                // serve the folder the page was uploaded to.
                string url = ZspPathHelper.CombineVirtual(wwwAddress, ZspPathHelper.GetFileNameFromFilePath(tfc.FilePath));
                string content = fetchFromUrl(url);
                parseContent(result, content);
            }
            finally
            {
                string remoteFilePath = ZspPathHelper.CombineVirtual(_publishingServer.ServerFolder, ZspPathHelper.GetFileNameFromFilePath(tfc.FilePath));
                await publishingEngine.RemoveFileAsync(new RemoveFileInformation
                {
                    RemoteFilePaths = { remoteFilePath }
                }, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            }
        }
    }

    private async Task createFoldersForProducerHostingAsync(PhpRequiredCapabilities capabilities, string serverFolder, BasePublishingEngine publishingEngine, CancellationToken cancellationToken)
    {
        // If the requirements are null, no folders are handled.
        string[] folderWritePermissions = capabilities?.MergedRequirements.FolderWritePermissions;
        string[] array = folderWritePermissions ?? Array.Empty<string>();
        foreach (string permission in array)
        {
            if (string.IsNullOrEmpty(permission))
            {
                continue;
            }
            // Folders are always created here, even when the engine cannot run commands.
            await createFolderByUploadingTemporaryFileAsync(serverFolder, publishingEngine, permission, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            if (!(publishingEngine?.Configuration?.SupportsCommandExecution ?? false))
            {
                continue;
            }
            try
            {
                // chmod runs only when the engine supports command execution.
                await publishingEngine.ChmodAsync(new ChmodInformation
                {
                    Mode = "777",
                    RemotePath = makeFullRemoteFolderPath(serverFolder, permission)
                }, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            }
            catch (Exception ex)
            {
                // A failed chmod is logged and the remaining folders are still processed.
                LogAndTraceHelper.LogWarn(ex, "Ignoring failed Producer Hosting chmod while preparing PHP write folder.");
            }
        }
    }

    private async Task createFoldersAndSetPermissionsAsync(PhpRequiredCapabilities capabilities, string serverFolder, BasePublishingEngine publishingEngine, CancellationToken cancellationToken)
    {
        // Unlike the hosting path, nothing is created unless the engine can run commands. Here a
        // failed chmod is not caught, so it ends the whole test.
        if (!(publishingEngine?.Configuration?.SupportsCommandExecution ?? false))
        {
            return;
        }
        string[] folderWritePermissions = capabilities?.MergedRequirements.FolderWritePermissions;
        string[] array = folderWritePermissions ?? Array.Empty<string>();
        foreach (string permission in array)
        {
            if (!string.IsNullOrEmpty(permission))
            {
                await createFolderByUploadingTemporaryFileAsync(serverFolder, publishingEngine, permission, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                await publishingEngine.ChmodAsync(new ChmodInformation
                {
                    Mode = "777",
                    RemotePath = makeFullRemoteFolderPath(serverFolder, permission)
                }, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
            }
        }
    }

    /// <summary>
    /// The folder is created by uploading a random text file into it. The file is then removed, and
    /// the folder is left in place.
    /// </summary>
    private async Task createFolderByUploadingTemporaryFileAsync(string serverFolder, BasePublishingEngine publishingEngine, string permission, CancellationToken cancellationToken)
    {
        if (publishingEngine == null)
        {
            return;
        }
        string uploadedFolder = makeFullRemoteFolderPath(serverFolder, permission);
        using (ZetaTemporaryFileCreator tfc = new ZetaTemporaryFileCreator(Guid.NewGuid().ToString() + ".txt", Guid.NewGuid().ToString()))
        {
            SendFileInformation value = new SendFileInformation();
            value.Files.Add(new SingleSendFileInformation
            {
                LocalFilePath = tfc.FilePath,
                RemoteFolderPath = uploadedFolder
            });
            bool sent = false;
            try
            {
                await publishingEngine.SendFileAsync(value, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                sent = true;
            }
            finally
            {
                // The file is removed only if the upload succeeded, so a failed send is not
                // followed by a delete that would fail.
                if (sent)
                {
                    string remoteFilePath = ZspPathHelper.CombineVirtual(uploadedFolder, ZspPathHelper.GetFileNameFromFilePath(tfc.FilePath));
                    await publishingEngine.RemoveFileAsync(new RemoveFileInformation
                    {
                        RemoteFilePaths = { remoteFilePath }
                    }, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                }
            }
        }
    }

    private static string makeFullRemoteFolderPath(string serverFolder, string folder)
    {
        // The path is rooted at "/" and joins the server folder and the relative folder.
        return ZspPathHelper.CombineVirtual("/", serverFolder, folder);
    }

    private string intelligentGetWwwAddress()
    {
        return _wwwAddressHolder.WwwAddress;
    }

    /// <summary>
    /// An empty response, which is what fetchFromUrl returns after a web error, or one that
    /// contains the token, is marked as tested with no version. In that case the write flag is not
    /// touched.
    /// </summary>
    private void parseContent(WebServerAvailableCapabilities result, string content)
    {
        if (string.IsNullOrEmpty(content) || content.Contains(_unique))
        {
            result.HasTestedPhpServer = true;
            result.PhpServerVersionRaw = null;
            return;
        }
        result.HasTestedPhpServer = true;
        // The match is non-greedy, and only the first version marker is used.
        Match match = Regex.Match(content, "PHPVERSIONSTART_(.*?)_PHPVERSIONEND");
        if (match.Success)
        {
            result.PhpServerVersionRaw = match.Groups[1].Value.Trim();
            // Every extension marker is collected, trimmed and sorted. If none are found,
            // PhpExtensions is left null.
            List<string> list = (from ext in Regex.Matches(content, "PHPEXTSTART_(.*?)_PHPEXTEND").Cast<Match>().Where((Match ext) => ext.Success)
                                 select ext.Groups[1].Value.Trim()).ToList();
            list.Sort();
            // When there is no version marker, the extensions keep whatever value they had before.
            result.PhpExtensions = ((list.Count > 0) ? list.ToArray() : null);
        }
        else
        {
            result.PhpServerVersionRaw = null;
        }
        // The write flag depends only on whether "CANWRITE" appears anywhere in the response,
        // whether or not a version was found.
        result.HasFileSystemWritePermissionsFromWithinPhp = content.Contains("CANWRITE");
    }

    /// <summary>
    /// Fills the page template. Only the first required write folder is put in, once relative with
    /// its trailing slash removed and once as a rooted path. With no folders, both placeholders
    /// become empty.
    /// </summary>
    private string getPhpContent(PhpRequiredCapabilities capabilities, string serverFolder)
    {
        string text = Resources.SR_PhpCheckPageHtml;
        string[] folderWritePermissions = capabilities?.MergedRequirements.FolderWritePermissions;
        string relativeFolder = folderWritePermissions?.FirstOrDefault();
        return text.Replace("{Unique}", _unique).Replace("{RelativeFolderOnServer}", relativeFolder?.TrimEnd('/') ?? string.Empty).Replace("{AbsoluteFolderOnServer}", (relativeFolder == null) ? string.Empty : makeFullRemoteFolderPath(serverFolder, relativeFolder)?.TrimEnd('/'));
    }

    /// <summary>
    /// The request runs inside the abstractor's proxy wrapper and uses its proxy when one is set.
    /// The URL is converted to punycode first.
    /// </summary>
    private string fetchFromUrl(string url)
    {
        string result = string.Empty;
        _webRequestAbstractor.DoProxyProtect(delegate
        {
            try
            {
                HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(ProducerUrlHelper.MakePunycodeUrl(url));
                httpWebRequest.Method = "GET";
                var webProxy = _webRequestAbstractor.WebProxy;
                if (webProxy != null)
                {
                    httpWebRequest.Proxy = webProxy;
                }
                using (HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse())
                {
                    Stream responseStream = httpWebResponse.GetResponseStream();
                    if (responseStream != null)
                    {
                        // The body is decoded with Encoding.Default, not with the charset from the
                        // response.
                        using (StreamReader streamReader = new StreamReader(responseStream, Encoding.Default))
                        {
                            result = streamReader.ReadToEnd();
                        }
                    }
                }
            }
            catch (WebException exc)
            {
                LogAndTraceHelper.LogWarn(exc, "Ignoring web exception while checking for PHP.");
            }
        });
        return result;
    }
}
