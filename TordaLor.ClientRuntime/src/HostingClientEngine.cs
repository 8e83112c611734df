/*
 * Client for a SOAP hosting service. Configure must run first, because every call reads the stored
 * HostingClientConfiguration. Each public method builds a fresh generated proxy through
 * getWebService, fills a request with the API key and producer credentials (most also add the
 * client version), and maps the reply into this runtime's own result types. Synchronous calls run
 * inside Expect100ContinueProtect and rethrow SoapExceptions as plain Exceptions, shortening the
 * message with cleanupSoapExceptionMessage. The async calls turn the proxy's event-based methods
 * into tasks through invokeAsync and complete. Uploads split files into ChunkSizeBytes packets
 * with retry limits and poll a progress notifier for cancellation.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Services.Protocols;

namespace TordaLor.ClientRuntime
  {
  #region HostingClientEngine

  public class HostingClientEngine
    {
    /// <summary>
    /// Wait before each retry of a failed chunk in safeTransferBytes.
    /// </summary>
    private static readonly TimeSpan RetryChunkErrorPauseTime = new TimeSpan(0, 0, 5);
    /// <summary>
    /// Failures 1 to 4 of the same chunk are retried and the fifth is rethrown, so a chunk gets at
    /// most five attempts, with up to 4 × 5 s of sleeping between them.
    /// </summary>
    private const int MaxRetriesPerChunckCount = 4;
    /// <summary>
    /// Passed by ref through one SendFiles run, so it counts failures across every chunk of every
    /// file; the 41st failure ends the upload even if no single chunk reached its own limit.
    /// </summary>
    private const int MaxTotalRetriesCount = 40;
    /// <summary>
    /// Null until Configure runs; every request-building member dereferences it.
    /// </summary>
    private HostingClientConfiguration _configuration;


    /// <summary>
    /// Keeps the reference, so property changes made to the same object later are read by the next
    /// call.
    /// </summary>
    public void Configure(HostingClientConfiguration configuration)
      {
      _configuration = configuration;
      }

    /// <summary>
    /// A new proxy is made for every call, so event handlers attached by the async methods never
    /// pile up on a shared instance.
    /// </summary>
    private HostingCommunicationServiceReference.HostingCommunicationService getWebService()
      {
      HostingCommunicationServiceReference.HostingCommunicationService result = new HostingCommunicationServiceReference.HostingCommunicationService();
      // Without a configured URI the proxy keeps its own default Url.
      if (_configuration.ServerWebServiceUri != null)
        {
        result.Url = _configuration.ServerWebServiceUri.ToString();
        }
      if (_configuration.Proxy != null)
        {
        result.Proxy = _configuration.Proxy;
        }
      // The process-wide flag is only ever switched off here, never back on; setting
      // Expect100Continue to true again later does not restore it.
      if (!_configuration.Expect100Continue)
        {
        ServicePointManager.Expect100Continue = false;
        }
      return result;
      }

    /// <summary>
    /// Use this method only from the catch block of an exception object being thrown from a web service.
    /// </summary>
    /// <param name="exception">The exception object (use the exception thrown from the catch block).
    /// </param>
    /// <returns>A human readable error message as the bottom exception message. Most of the time, the
    /// returned message can simply be displayed to the user as it is.</returns>
    private static string cleanupSoapExceptionMessage(Exception exception)
      {
      // Example: "System.Web.Services.Protocols.SoapException: Server was unable to process
      // request. ---> System.ApplicationException: Quota exceeded.\n at ..." becomes "
      // System.ApplicationException: Quota exceeded." after the arrow and newline cuts, then " :
      // Quota exceeded." once the type name is removed, and finally "Quota exceeded.".
      if (exception is SoapException)
        {
        string result = exception.Message;
        // A null or empty message is returned unchanged.
        if (string.IsNullOrEmpty(result))
          {
          return result;
          }
        // Keeps only the text after the first arrow, which is the first nested exception's
        // message.
        if (result.Contains("--->"))
          {
          result = result.Substring(result.IndexOf("--->", StringComparison.Ordinal) + "--->".Length);
          }
        // Keeps only the first line, dropping any stack trace lines that follow.
        if (result.Contains("\n"))
          {
          result = result.Substring(0, result.IndexOf('\n'));
          }
        result = result.Replace(typeof(SoapException).FullName, string.Empty);
        result = result.Replace(typeof(ApplicationException).FullName, string.Empty);
        result = result.Replace(typeof(Exception).FullName, string.Empty);
        result = result.Replace(typeof(ArgumentException).FullName, string.Empty);
        result = result.Replace(typeof(NullReferenceException).FullName, string.Empty);
        result = result.Trim().Trim(':').Trim();
        result = result.Trim().TrimStart('.').Trim();
        // Removes every remaining colon, including ones inside the server's own text, so "Error:
        // x" turns into "Error x".
        result = result.Replace(":", string.Empty);
        // Two passes: a run of up to four spaces ends as one; for example, five spaces become
        // three and then two.
        result = result.Replace("  ", " ");
        result = result.Replace("  ", " ");
        return result;
        }

      // Non-SOAP exceptions keep their full message.
      return exception.Message;
      }

    /// <summary>
    /// The result is set inside the delegate; if Expect100ContinueProtect retries after a 417, the
    /// second run overwrites it.
    /// </summary>
    public HostingServerInformation GetServerInformation()
      {
      try
        {
        HostingServerInformation result = null;

        Expect100ContinueProtect.DoExpect100ContinueProtect(
          delegate
            {
            string assemblyLocation = getSomeAssembly().Location;
            HostingCommunicationServiceReference.ServerInformationRequestInformation ri = 
              new HostingCommunicationServiceReference.ServerInformationRequestInformation
                {
                ApiKey = _configuration.ApiKey,
                ProducerUserEMailAddress = _configuration.ProducerUserEMailAddress,
                ProducerUserPassword = _configuration.ProducerUserPassword,
                ClientVersionDate = File.GetLastWriteTime(assemblyLocation),
                ClientVersionNumber = getSomeAssembly().GetName().Version.ToString(),
                };
            HostingCommunicationServiceReference.HostingCommunicationService client = getWebService();      
            // A 5000 ms timeout instead of the proxy's default, so a query against an unreachable
            // server fails quickly.
            client.Timeout = 5000;
            HostingCommunicationServiceReference.ServerInformationResult r = client.GetServerInformation(ri);
            result = new HostingServerInformation
              {
              PublicRootUrl = r.PublicRootUrl
              };
            });
        return result;
        }
      catch (SoapException exc)
        {
        // The original exception stays available as InnerException; only the message is shortened.
        throw new Exception(cleanupSoapExceptionMessage(exc), exc);
        }
      }

    /// <summary>
    /// Like GetServerInformation, and a free desired subdomain is claimed for the user. Cancelling
    /// the token aborts the request.
    /// </summary>
    public Task<HostingServerInformation> GetServerInformationAsync(HostingServerInformationInformation information, CancellationToken cancellationToken = default)
      {
      // The method is not async, so anything this setup throws (for example a null information
      // argument) is thrown directly to the caller instead of faulting the returned task.
      string assemblyLocation = getSomeAssembly().Location;
      HostingCommunicationServiceReference.ServerInformationRequestInformation ri =
        new HostingCommunicationServiceReference.ServerInformationRequestInformation
          {
          ApiKey = _configuration.ApiKey,
          ProducerUserEMailAddress = _configuration.ProducerUserEMailAddress,
          ProducerUserPassword = _configuration.ProducerUserPassword,
          ClientVersionDate = File.GetLastWriteTime(assemblyLocation),
          ClientVersionNumber = getSomeAssembly().GetName().Version.ToString(),
          DesiredSubdomain = information.DesiredSubdomain
          };
      HostingCommunicationServiceReference.HostingCommunicationService client = getWebService();
      client.Timeout = 5000;
      // The completion handler is attached before the call starts, so the Completed event cannot
      // fire before anyone is listening.
      return invokeAsync<HostingServerInformation>(client, cancellationToken, (tcs, userState) =>
        {
        client.GetServerInformationCompleted += (sender, e) =>
          complete(tcs, e, () => new HostingServerInformation { PublicRootUrl = e.Result.PublicRootUrl });
        client.GetServerInformationAsync(ri, userState);
        });
      }

    /// <summary>
    /// Asks the server whether the desired subdomain is free for the configured user.
    /// </summary>
    public Task<HostingSubdomainAvailabilityResult> GetSubdomainAvailabilityAsync(HostingSubdomainAvailabilityInformation information, CancellationToken cancellationToken = default)
      {
      string assemblyLocation = getSomeAssembly().Location;
      HostingCommunicationServiceReference.SubdomainAvailabilityInformation si =
        new HostingCommunicationServiceReference.SubdomainAvailabilityInformation
          {
          ApiKey = _configuration.ApiKey,
          ProducerUserEMailAddress = _configuration.ProducerUserEMailAddress,
          ProducerUserPassword = _configuration.ProducerUserPassword,
          ClientVersionDate = File.GetLastWriteTime(assemblyLocation),
          ClientVersionNumber = getSomeAssembly().GetName().Version.ToString(),
          DesiredSubdomain = information.DesiredSubdomain
          };
      HostingCommunicationServiceReference.HostingCommunicationService client = getWebService();
      // No timeout is set here, unlike GetServerInformationAsync, so the proxy's default applies.
      return invokeAsync<HostingSubdomainAvailabilityResult>(client, cancellationToken, (tcs, userState) =>
        {
        client.GetSubdomainAvailabilityCompleted += (sender, e) =>
          complete(tcs, e, () => new HostingSubdomainAvailabilityResult { IsSuccess = e.Result.IsAvailable });
        client.GetSubdomainAvailabilityAsync(si, userState);
        });
      }

    /// <summary>
    /// Starts one event-based call of the proxy and awaits its completion; SOAP errors are reworded
    /// as in the synchronous members.
    /// </summary>
    private static async Task<T> invokeAsync<T>(HostingCommunicationServiceReference.HostingCommunicationService client,
      CancellationToken cancellationToken, Action<TaskCompletionSource<T>, object> start)
      {
      // start receives the completion source and a fresh userState object that identifies this
      // single call, so CancelAsync targets only this call.
      TaskCompletionSource<T> tcs = new TaskCompletionSource<T>();
      object userState = new object();
      start(tcs, userState);
      // Registered after the call has started; if the token is already cancelled, Register runs
      // the callback at once, which cancels the running call. Disposing the registration once the
      // task ends keeps later cancellation from touching the proxy.
      using (cancellationToken.Register(() => client.CancelAsync(userState)))
        {
        try
          {
          // A cancelled call surfaces as TaskCanceledException. A SoapException stored by complete
          // is rethrown by the await and reworded below; other errors pass unchanged.
          return await tcs.Task.ConfigureAwait(false);
          }
        catch (SoapException exc)
          {
          throw new Exception(cleanupSoapExceptionMessage(exc), exc);
          }
        }
      }

    /// <summary>
    /// Checks cancellation before error and error before success, and evaluates result only on
    /// success. The Try methods ignore a second completion instead of throwing.
    /// </summary>
    private static void complete<T>(TaskCompletionSource<T> tcs, System.ComponentModel.AsyncCompletedEventArgs e, Func<T> result)
      {
      if (e.Cancelled)
        {
        tcs.TrySetCanceled();
        }
      else if (e.Error != null)
        {
        tcs.TrySetException(e.Error);
        }
      else
        {
        tcs.TrySetResult(result());
        }
      }

    /// <summary>
    /// No timeout override; the command name and parameters are sent as name/value pairs and the
    /// reply pairs come back as a dictionary.
    /// </summary>
    public HostingCommandResult ExecuteCommand(HostingCommandInformation information)
      {
      try
        {
        HostingCommandResult result = null;
        Expect100ContinueProtect.DoExpect100ContinueProtect(
          delegate
            {
            string assemblyLocation = getSomeAssembly().Location;
            HostingCommunicationServiceReference.PerformCommandInformation pi =
              new HostingCommunicationServiceReference.PerformCommandInformation
                {
                ApiKey = _configuration.ApiKey,
                ProducerUserEMailAddress = _configuration.ProducerUserEMailAddress,
                ProducerUserPassword = _configuration.ProducerUserPassword,
                ClientVersionDate = File.GetLastWriteTime(assemblyLocation),
                ClientVersionNumber = getSomeAssembly().GetName().Version.ToString(),
                CommandName = information.CommandName,
                GenericParameters = translateParameter(information.Parameter)
                };
            HostingCommunicationServiceReference.HostingCommunicationService client = getWebService();
            HostingCommunicationServiceReference.PerformCommandResult r = client.PerformCommand(pi);
            result = new HostingCommandResult
              {
              Result = makeDictionary(r.GenericResults)
              };
            });
        return result;
        }
      catch (SoapException exc)
        {
        throw new Exception(cleanupSoapExceptionMessage(exc), exc);
        }
      }

    /// <summary>
    /// A null dictionary gives an empty array; otherwise there is one InfoPair per key, in the
    /// dictionary's enumeration order.
    /// </summary>
    private static HostingCommunicationServiceReference.InfoPair[] translateParameter(Dictionary<string, string> parameter)
      {
      List<HostingCommunicationServiceReference.InfoPair> result = new List<HostingCommunicationServiceReference.InfoPair>();
      if (parameter != null)
        {
        result.AddRange(parameter.Keys.Select(key => new HostingCommunicationServiceReference.InfoPair
          {
          Name = key,
          Value = parameter[key]
          }));
        }
      return result.ToArray();
      }

    /// <summary>
    /// A null input gives an empty dictionary. When the server sends a name twice, the later value
    /// overwrites the earlier one.
    /// </summary>
    private static Dictionary<string, string> makeDictionary(IEnumerable<HostingCommunicationServiceReference.InfoPair> genericResults)
      {
      Dictionary<string, string> result = new Dictionary<string, string>();
      if (genericResults != null)
        {
        foreach (HostingCommunicationServiceReference.InfoPair pair in genericResults)
          {
          result[pair.Name] = pair.Value;
          }
        }
      return result;
      }


    /// <summary>
    /// By default the call lists every file ("*.*") under the folder and its subfolders. Each
    /// server entry is copied field by field into a RemoteFileInfo.
    /// </summary>
    public RemoteFileInfo[] GetRemoteFiles(string relativeFolderPath, string searchPattern = "*.*", bool recursive = true)
      {
      try
        {
        RemoteFileInfo[] result = null;
        Expect100ContinueProtect.DoExpect100ContinueProtect(
          delegate
            {
            string assemblyLocation = getSomeAssembly().Location;
            HostingCommunicationServiceReference.HostingCommunicationService communicationService = getWebService();
            HostingCommunicationServiceReference.DownloadFolderListInformation dfli = new HostingCommunicationServiceReference.DownloadFolderListInformation
              {
              ApiKey = _configuration.ApiKey,
              ProducerUserEMailAddress = _configuration.ProducerUserEMailAddress,
              ProducerUserPassword = _configuration.ProducerUserPassword,
              ClientVersionDate = File.GetLastWriteTime(assemblyLocation),
              ClientVersionNumber = getSomeAssembly().GetName().Version.ToString(),
              Recursive = recursive,
              RelativeFolderPath = relativeFolderPath,
              SearchPattern = searchPattern
              };
            HostingCommunicationServiceReference.DownloadFolderListResult r = communicationService.DownloadFolderList(dfli);
            result = r.Files.Select((fileInfo) => new RemoteFileInfo
              {
              FileSize = fileInfo.FileSize,
              RelativeFilePathToRequestedFolder = fileInfo.RelativeFilePathToRequestedFolder,
              RelativeFilePathToRoot = fileInfo.RelativeFilePathToRoot
              }).ToArray();
            });
        return result;
        }
      catch (SoapException exc)
        {
        throw new Exception(cleanupSoapExceptionMessage(exc), exc);
        }
      }

    /// <summary>
    /// Returns the server's Exists flag; false is only the starting value before the call
    /// completes.
    /// </summary>
    public bool FileExists(string relativeRemoteFilePath)
      {
      try
        {
        bool result = false;
        Expect100ContinueProtect.DoExpect100ContinueProtect(
          delegate
            {
            string assemblyLocation = getSomeAssembly().Location;
            HostingCommunicationServiceReference.HostingCommunicationService communicationService = getWebService();
            HostingCommunicationServiceReference.FileExistsInformation fli = new HostingCommunicationServiceReference.FileExistsInformation
              {
              ApiKey = _configuration.ApiKey,
              ProducerUserEMailAddress = _configuration.ProducerUserEMailAddress,
              ProducerUserPassword = _configuration.ProducerUserPassword,
              ClientVersionDate = File.GetLastWriteTime(assemblyLocation),
              ClientVersionNumber = getSomeAssembly().GetName().Version.ToString(),
              RelativeFilePath = relativeRemoteFilePath
              };
            HostingCommunicationServiceReference.FileExistsResult r = communicationService.FileExists(fli);
            result = r.Exists;
            });
        return result;
        }
      catch (SoapException exc)
        {
        throw new Exception(cleanupSoapExceptionMessage(exc), exc);
        }
      }

    /// <summary>
    /// The whole file arrives in one response as a byte array and is written to localFolderPath.
    /// That folder must already exist. The method returns the full local path.
    /// </summary>
    public string DownloadFile(string relativeRemoteFilePath, string localFolderPath)
      {
      try
        {
        string result = null;
        Expect100ContinueProtect.DoExpect100ContinueProtect(
          delegate
            {
            string assemblyLocation = getSomeAssembly().Location;
            HostingCommunicationServiceReference.HostingCommunicationService communicationService = getWebService();
            HostingCommunicationServiceReference.DownloadFileInformation fi = new HostingCommunicationServiceReference.DownloadFileInformation
              {
              ApiKey = _configuration.ApiKey,
              ProducerUserEMailAddress = _configuration.ProducerUserEMailAddress,
              ProducerUserPassword = _configuration.ProducerUserPassword,
              ClientVersionDate = File.GetLastWriteTime(assemblyLocation),
              ClientVersionNumber = getSomeAssembly().GetName().Version.ToString(),
              RelativeFilePath = relativeRemoteFilePath
              };
            HostingCommunicationServiceReference.DownloadFileResult r = communicationService.DownloadFile(fi);
            // The server path may use '\'. It is turned into '/', a separator on every platform, so
            // only the last segment is kept, e.g. "img/logo.png" gives "logo.png". Remote
            // subfolders are not recreated locally.
            string remoteFileName = Path.GetFileName(r.RelativeFilePath.Replace('\\', '/'));
            string fullLocalFilePath = Path.Combine(localFolderPath, remoteFileName);
            // A local file of the same name is replaced.
            if (File.Exists(fullLocalFilePath))
              {
              File.Delete(fullLocalFilePath);
              }
            File.WriteAllBytes(fullLocalFilePath, r.FileContent);
            result = fullLocalFilePath;
            });
        return result;
        }
      catch (SoapException exc)
        {
        throw new Exception(cleanupSoapExceptionMessage(exc), exc);
        }
      }

    /// <summary>
    /// One proxy serves all files, and one retry counter is shared by all of them. Cancellation is
    /// checked before each file and inside doTransferFile; a cancel ends the loop quietly without
    /// an exception, and files already sent stay sent. A 417 on the first pass re-runs the whole
    /// delegate, so every file is sent again from the start with a fresh retry counter.
    /// </summary>
    public void SendFiles(HostingClientFilePathInfo[] files, IClientProgressNotify progressNotify = null)
      {
      try
        {
        Expect100ContinueProtect.DoExpect100ContinueProtect(
          delegate
            {
            HostingCommunicationServiceReference.HostingCommunicationService communicationService = getWebService();
            int totalRetryCount = 0;
            foreach (HostingClientFilePathInfo file in files)
              {
              // check for cancel
              if (checkWantCancel(progressNotify))
                {
                break;
                }
              // do one transfer
              bool gotCanceled = doTransferFile(ref totalRetryCount, communicationService, file, progressNotify);
              // check for cancel received
              if (gotCanceled)
                {
                break;
                }
              }
            });
        }
      catch (SoapException exc)
        {
        throw new Exception(cleanupSoapExceptionMessage(exc), exc);
        }
      }

    /// <summary>
    /// Returns true when a cancel stopped the file partway; no further call tells the server about
    /// it. Example with the default 49152-byte chunk size: a 100000-byte file gives 100000 / 49152
    /// = 2, remainder 1696, so 3 packets of 49152, 49152 and 1696 bytes. An empty file still calls
    /// SendFileInitialize but sends no packets. A ChunkSizeBytes of 0 throws DivideByZeroException.
    /// </summary>
    private bool doTransferFile(ref int totalRetryCount,
     HostingCommunicationServiceReference.HostingCommunicationService ws, HostingClientFilePathInfo file,
     IClientProgressNotify progressNotify)
      {
      string assemblyLocation = getSomeAssembly().Location;
      long totalFileSize = new FileInfo(file.LocalFilePath).Length;
      HostingCommunicationServiceReference.SendFileInitializeInformation fii = new HostingCommunicationServiceReference.SendFileInitializeInformation
        {
        ApiKey = _configuration.ApiKey,
        ProducerUserEMailAddress = _configuration.ProducerUserEMailAddress,
        ProducerUserPassword = _configuration.ProducerUserPassword,
        TotalFileSizeBytes = totalFileSize,
        ClientVersionDate = File.GetLastWriteTime(assemblyLocation),
        ClientVersionNumber = getSomeAssembly().GetName().Version.ToString(),
        TotalNumberOfPackets = (int)(totalFileSize / _configuration.ChunkSizeBytes),
        FilePathOnServer = file.RemoteFilePath,
        };
      // Rounds the packet count up so the last, shorter remainder gets its own packet.
      if ((totalFileSize % _configuration.ChunkSizeBytes) > 0)
        {
        fii.TotalNumberOfPackets++;
        }

      Trace.TraceInformation("About to transfer file '{0}' with size = {1:0,0}, total number of packets = {2}.",
                             Path.GetFileName(file.LocalFilePath), totalFileSize, fii.TotalNumberOfPackets);
      // The returned UniqueToken ties the chunks to this upload. This call is not retried by
      // safeTransferBytes; its WebException goes straight to Expect100ContinueProtect.
      HostingCommunicationServiceReference.SendFileInitializeResult iResult = ws.SendFileInitialize(fii);
      using (FileStream sourceStream = new FileStream(file.LocalFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
        byte[] buffer = new byte[_configuration.ChunkSizeBytes];
        int bytesRead;
        int currentPacketNumber = 0;
        while ((bytesRead = sourceStream.Read(buffer, 0, buffer.Length)) > 0)
          {
          // check for cancel
          if (checkWantCancel(progressNotify))
            {
            return true;
            }
          // make byte array in exact size needed.
          byte[] bytesToTransfer;
          // A full buffer is sent as is; the next Read refills the same array only after
          // SendFileTransfer has returned.
          if (bytesRead == buffer.Length)
            {
            bytesToTransfer = buffer;
            }
          else
            {
            // Only the final short read reaches this branch; in the example above, it copies 1696
            // bytes into an array of exactly that length.
            List<byte> temp = new List<byte>(buffer);
            bytesToTransfer = temp.GetRange(0, bytesRead).ToArray();
            }
          // send bytes to server
          safeTransferBytes(ref totalRetryCount, ws, 
            iResult.UniqueToken, bytesToTransfer,
           fii.ProducerUserEMailAddress, fii.ProducerUserPassword,
           currentPacketNumber, fii.TotalNumberOfPackets);
          // Packet numbers start at 0, so the last one sent is TotalNumberOfPackets - 1 and the
          // trace shows "packet 2 of 3".
          currentPacketNumber++;
          }
        }
      return false;
      }

    /// <summary>
    /// Only WebException is retried; a SoapException or any other error leaves at once. The version
    /// data is computed once, before the loop, and reused for every attempt at this chunk.
    /// </summary>
    private void safeTransferBytes(ref int totalRetryCount, HostingCommunicationServiceReference.HostingCommunicationService ws, string uniqueToken, byte[] bytesToTransfer,
      string producerUserEMailAddress, string producerUserPassword,
      int currentPacketNumber, int totalNumberOfPackets)
      {
      int currentTryCount = 0;
      string assemblyLocation = getSomeAssembly().Location;
      DateTime clientVersionDate = File.GetLastWriteTime(assemblyLocation);
      string clientVersionNumber = getSomeAssembly().GetName().Version.ToString();
      for (; ; )
        {
        try
          {
          HostingCommunicationServiceReference.SendFileTransferInformation ti = new HostingCommunicationServiceReference.SendFileTransferInformation
            {
            ApiKey = _configuration.ApiKey,
            ProducerUserEMailAddress = producerUserEMailAddress,
            ProducerUserPassword = producerUserPassword,
            UniqueToken = uniqueToken,
            Bytes = bytesToTransfer,
            PacketNumber = currentPacketNumber,
            ClientVersionDate = clientVersionDate,
            ClientVersionNumber = clientVersionNumber,
            };
          Trace.TraceInformation("About to transfer chunk with {0} bytes, packet number {1} of {2}.",
            bytesToTransfer.Length,
            currentPacketNumber,
            totalNumberOfPackets);
          ws.SendFileTransfer(ti);
          Trace.TraceInformation("Successfully transfered chunk with {0} bytes, packet number {1} of {2}.",
            bytesToTransfer.Length,
            currentPacketNumber,
            totalNumberOfPackets);
          break;
          }
        catch (WebException exc)
          {
          Trace.TraceInformation("Caught WebException during transfer chunk with {0} bytes, packet number {1} of {2}: {3}",
            bytesToTransfer.Length,
            currentPacketNumber,
            totalNumberOfPackets,
            exc);
          currentTryCount++;
          totalRetryCount++;
          // The per-chunk limit is checked first, so a fifth failure of one chunk throws even
          // while the total is still low.
          if (currentTryCount > MaxRetriesPerChunckCount)
            {
            // Forward the error and give up;
            Trace.TraceInformation("More than the allowed number of errors per chunk occurred ({0}). Forwarding exception.", 
              MaxRetriesPerChunckCount);
            throw;
            }
          // This check can trip on any chunk once earlier chunks have used up the shared budget.
          if (totalRetryCount > MaxTotalRetriesCount)
            {
            // Forward the error and give up;
            Trace.TraceInformation("More than the allowed number of total errors occurred ({0}). Forwarding exception.",
              MaxTotalRetriesCount);
            throw;
            }
          Trace.TraceInformation("Sleeping for {0} before retrying again to upload chunk.", RetryChunkErrorPauseTime);
          // Blocks the calling thread for the whole pause.
          Thread.Sleep(RetryChunkErrorPauseTime);
          }
        }
      }

    /// <summary>
    /// Falls back to this library's assembly when GetEntryAssembly returns null; the chosen
    /// assembly's version and file time are sent as the client version.
    /// </summary>
    private static Assembly getSomeAssembly()
      {
      return Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
      }

    /// <summary>
    /// Unlike the other requests, this one carries no client version fields; the paths are passed
    /// on as they are.
    /// </summary>
    public void RemoveFiles(string[] remoteFilePaths)
      {
      try
        {
        Expect100ContinueProtect.DoExpect100ContinueProtect(
          delegate
            {
            HostingCommunicationServiceReference.RemoveFilesInformation rfi = new HostingCommunicationServiceReference.RemoveFilesInformation
              {
              ApiKey = _configuration.ApiKey,
              FilePathsOnServer = remoteFilePaths,
              ProducerUserEMailAddress = _configuration.ProducerUserEMailAddress,
              ProducerUserPassword = _configuration.ProducerUserPassword
              };
            HostingCommunicationServiceReference.HostingCommunicationService communicationService = getWebService();
            communicationService.RemoveFiles(rfi);
            });
        }
      catch (SoapException exc)
        {
        throw new Exception(cleanupSoapExceptionMessage(exc), exc);
        }
      }


    /// <summary>
    /// onlyIfEmpty is forwarded for the server to apply to each folder.
    /// </summary>
    public void RemoveFolders(string[] remoteFolderPaths, bool onlyIfEmpty)
      {
      try
        {
        Expect100ContinueProtect.DoExpect100ContinueProtect(
          delegate
            {
            HostingCommunicationServiceReference.RemoveFoldersInformation rfi = new HostingCommunicationServiceReference.RemoveFoldersInformation
              {
              ApiKey = _configuration.ApiKey,
              FolderPathsOnServer = remoteFolderPaths,
              OnlyIfEmpty = onlyIfEmpty,
              ProducerUserEMailAddress = _configuration.ProducerUserEMailAddress,
              ProducerUserPassword = _configuration.ProducerUserPassword
              };
            HostingCommunicationServiceReference.HostingCommunicationService communicationService = getWebService();
            communicationService.RemoveFolders(rfi);
            });
        }
      catch (SoapException exc)
        {
        throw new Exception(cleanupSoapExceptionMessage(exc), exc);
        }
      }

    /// <summary>
    /// A notifier passed to the call takes precedence over the configured one; with neither, the
    /// upload is never cancelled. WantCancel is read anew at every check.
    /// </summary>
    private bool checkWantCancel(IClientProgressNotify progressNotify)
      {
      IClientProgressNotify work = progressNotify ?? _configuration.ProgressNotify;
      return (work != null) && work.WantCancel;
      }
    }
  #endregion
  }
