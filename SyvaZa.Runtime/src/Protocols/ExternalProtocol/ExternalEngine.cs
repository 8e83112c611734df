using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using ZetaLongPaths;
using SyvaZa.Runtime.Helper;
using SyvaZa.Runtime.Main;
using SyvaZa.Runtime.Properties;
using SyvaZa.Runtime.Protocols.Base;

namespace SyvaZa.Runtime.Protocols.ExternalProtocol
{
    /// <summary>
    /// External Engine implementation
    /// </summary>
    public class ExternalEngine : BasePublishingEngine
    {
        /// <summary>
        /// The same Impersonator instance is started in DoOpen and undone in DoClose and DoDispose.
        /// Every call on it is made under a lock on the instance itself, so a start and an undo
        /// never run at the same time.
        /// </summary>
        private readonly Impersonator _imp = new Impersonator(); // To impersonate if needed
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="eventSink">Event sink</param>
        public ExternalEngine(IPublishingEventSink eventSink)
        {
            Sink = eventSink;
        }

        #region Public methods

        /// <summary>
        /// Current configuration
        /// </summary>
        protected new ExternalConfiguration Configuration
        {
            // The cast throws InvalidCastException if the base configuration holds some other
            // configuration type. Configure is the only place shown that sets it, and it always
            // stores an ExternalConfiguration.
            get { return (ExternalConfiguration)base.Configuration; }
            set { base.Configuration = value; }
        }

        /// <summary>
        /// Configure settings for publishing with external programs
        /// </summary>
        /// <param name="configuration">Configuration</param>
        public void Configure(ExternalConfiguration configuration)
        {
            Configuration = configuration;
        }
        #endregion

        #region Protected methods

        /// <summary>
        /// Configure settings for publishing
        /// </summary>
        /// <param name="configuration">Configuration</param>
        public override void Configure(BasePublishingConfiguration configuration)
        {
            // The engine only works with an ExternalConfiguration. Passing any other
            // BasePublishingConfiguration fails here with InvalidCastException rather than later,
            // when a command is run.
            Configure((ExternalConfiguration)configuration);
        }

        /// <summary>
        /// Gets protocol implementation class
        /// </summary>
        /// <returns>Protocol implementation class</returns>
        protected override object DoGetImplementation()
        {
            // External programs have no protocol object to expose, so callers of the
            // implementation always get null from this engine.
            return null; // No standard protocol implementation
        }

        /// <summary>
        /// Open
        /// </summary>                        
        /// <param name="information">Open information</param>>
        /// <returns>Open result</returns>
        protected override OpenResult DoOpen(OpenInformation information)
        {
            // Opening starts no connection. The only work here is to switch to the configured
            // Windows account when impersonation is on.
            var result = new OpenResult();

            // Configure impersonation
            if (Configuration.UseImpersonation)
                lock (_imp) _imp.Impersonate(Configuration.UserName, Configuration.DomainName, Configuration.Password);

            return result;
        }

        /// <summary>
        /// Send file
        /// </summary>
        /// <param name="information">Send information</param> 
        /// <returns>Send file result</returns>
        protected override SendFileResult DoSendFile(SendFileInformation information)
        {
            // This result is passed through DoExecuteProcess for each file. The last value
            // returned is what the caller sees, or the first one that reports cancellation.
            var result = new SendFileResult();

            // Each file starts its own process, one after another. The first failing exit code
            // throws, so the remaining files in the list are not sent.
            foreach (var sendFile in information.Files)
            {
                // Set source and destination file path and folder path and name
                var filePath = ZlpPathHelper.Combine(sendFile.RemoteFolderPath,
                    ZlpPathHelper.GetFileNameFromFilePath(sendFile.LocalFilePath));
                // Worked example: LocalFilePath C:\out\a\x.htm with RemoteFolderPath /www/a gives
                // a destination file path of /www/a/x.htm. The destination folder is /www/a and
                // the destination file name is x.htm. The file name is always taken from the local
                // file.
                var sourceFilePath = sendFile.LocalFilePath;
                // The source folder and name are split from the local path, so {SourceFolderName}
                // receives a folder path and not just a folder name.
                var sourceFolderPath = ZlpPathHelper.GetDirectoryPathNameFromFilePath(sendFile.LocalFilePath);
                var sourceFileName = ZlpPathHelper.GetFileNameFromFilePath(sendFile.LocalFilePath);
                var destinationFilePath = filePath;
                // The destination folder is split again from the combined path. If
                // RemoteFolderPath does not end in a separator, this may differ from
                // RemoteFolderPath as it was given.
                var destinationFolderPath = ZlpPathHelper.GetDirectoryPathNameFromFilePath(filePath);
                var destinationFileName = ZlpPathHelper.GetFileNameFromFilePath(filePath);

                // Generate configuration for process start
                var startConfiguration = ReplacePlaceholders(
                    (ExternalProcessStartConfiguration) Configuration.SendFileCommand.Clone(),
                    sourceFilePath,
                    sourceFolderPath,
                    sourceFileName,
                    information.LocalRootFolderPath,
                    destinationFilePath,
                    destinationFolderPath,
                    destinationFileName);

                // Execute process
                Process process;
                // The output is returned so a failure can report everything the program wrote to
                // standard output and standard error.
                string recordedOutput;
                // The configured command is cloned before placeholders are filled in. This leaves
                // the shared SendFileCommand template unchanged for the next file.
                result = (SendFileResult) DoExecuteProcess(result, startConfiguration, out process, out recordedOutput);
                if (result.WasCancelled)
                    return result; // Has been canceled'
                // ExitCode and ExitTime may only be read once the process has exited.
                // DoExecuteProcess returns only after HasExited is true.
                int exitCode = process.ExitCode;
                var exitTime = process.ExitTime;

                // Check success result
                if (exitCode < startConfiguration.SuccessResult.Start || exitCode > startConfiguration.SuccessResult.End)
                {
                    // Create exception
                    var exception = new PublishingException(
                        String.Format("Error sending file \"{0}\". Exit code: \"{1}\".{2}{3}",
                                      sourceFilePath, exitCode, Environment.NewLine, recordedOutput));

                    // Write properties to exception
                    exception.Data["File"] = sendFile.LocalFilePath;
                    // The same values are stored in Data as in the message, so handlers can read
                    // them without parsing the text.
                    exception.Data["Exit code"] = exitCode;
                    exception.Data["Exit time"] = exitTime;
                    exception.Data["Recorded output"] = recordedOutput;

                    // Abort
                    throw exception;
                }
            }

            return result;
        }

        /// <summary>
        /// Send folder
        /// </summary>
        /// <param name="information">Send information</param> 
        /// <returns>Send folder result</returns>
        protected override SendFolderResult DoSendFolder(SendFolderInformation information)
        {
            // As with files, each folder runs its own process, and the first failing exit code
            // stops the loop.
            var result = new SendFolderResult();

            foreach (var folder in information.Folders)
            {
                // Set source and destination path and name
                string sourceFolderPath = folder.LocalFolderPath;
                // Folder commands have no file parts. The file placeholders are replaced with
                // empty strings, so they vanish from the command instead of staying as literal
                // text.
                string destinationFolderPath = folder.RemoteFolderPath;

                // Generate configuration for process start
                var startConfiguration = ReplacePlaceholders(
                    (ExternalProcessStartConfiguration) Configuration.SendFolderCommand.Clone(),
                    String.Empty,
                    sourceFolderPath,
                    String.Empty,
                    information.LocalRootFolderPath,
                    String.Empty,
                    destinationFolderPath,
                    String.Empty);

                // Execute process
                Process process;
                string recordedOutput;
                // Each folder gets a fresh clone of SendFolderCommand, so filled-in values never
                // leak into the next folder's command.
                result = (SendFolderResult) DoExecuteProcess(result, startConfiguration, out process, out recordedOutput);
                if (result.WasCancelled)
                    return result; // Has been canceled'
                int exitCode = process.ExitCode;
                var exitTime = process.ExitTime;

                // Check success result
                if (exitCode < startConfiguration.SuccessResult.Start || exitCode > startConfiguration.SuccessResult.End)
                {
                    // Create exception
                    var exception = new PublishingException(
                        String.Format("Error sending folder \"{0}\". Exit code: \"{1}\".{2}{3}",
                                      sourceFolderPath, exitCode, Environment.NewLine, recordedOutput));

                    // Write properties to exception
                    exception.Data["Folder"] = sourceFolderPath;
                    exception.Data["Exit code"] = exitCode;
                    exception.Data["Exit time"] = exitTime;
                    exception.Data["Recorded output"] = recordedOutput;

                    // Abort
                    throw exception;
                }
            }

            return result;
        }

        /// <summary>
        /// Downloads a folder
        /// </summary>
        /// <param name="information">Download folder information</param>
        /// <returns>Download folder result</returns>
        protected override DownloadFolderResult DoDownloadFolder(DownloadFolderInformation information)
        {
            // This engine only uploads and removes. Asking it to download throws.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Downloads a file
        /// </summary>
        /// <param name="information">Download file information</param>
        /// <returns>Download file result</returns>
        protected override DownloadFileResult DoDownloadFile(DownloadFileInformation information)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Browse for child folder
        /// </summary>
        /// <param name="information">Browse folder child folders information</param>
        /// <returns>Folder content result</returns>
        protected override BrowseFolderChildFoldersResult DoBrowseFolderChildFolders(BrowseFolderChildFoldersInformation information)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Remove file
        /// </summary>
        /// <param name="information">Remove file information structure</param>
        /// <returns>Remove file result structure</returns>
        protected override RemoveFileResult DoRemoveFile(RemoveFileInformation information)
        {
            // Remote paths are fed into the destination placeholders, because the file being
            // removed lives on the target.
            var result = new RemoveFileResult();

            // Remove all files
            foreach (string remoteFilePath in information.RemoteFilePaths)
            {
                // Set source and destination path and name
                var sourceFilePath = remoteFilePath;
                // Worked example: /www/a/x.htm gives a destination folder of /www/a and a
                // destination file name of x.htm.
                var sourceFolderPath = ZlpPathHelper.GetDirectoryPathNameFromFilePath(remoteFilePath);
                var sourceFileName = ZlpPathHelper.GetFileNameFromFilePath(remoteFilePath);

                // Generate configuration for process start
                var startConfiguration = ReplacePlaceholders(
                    (ExternalProcessStartConfiguration)Configuration.RemoveFileCommand.Clone(),
                    null,
                    null,
                    null,
                    information.LocalRootFolderPath,
                    sourceFilePath,
                    sourceFolderPath,
                    sourceFileName);

                // Execute process
                Process process;
                string recordedOutput;
                // The source placeholders get null here. String.Replace with a null value removes
                // the placeholder, so it does not stay as literal text.
                result = (RemoveFileResult)DoExecuteProcess(result, startConfiguration, out process, out recordedOutput);
                if (result.WasCancelled)
                    return result; // Has been canceled'
                int exitCode = process.ExitCode;
                var exitTime = process.ExitTime;

                // Check success result
                if (exitCode < startConfiguration.SuccessResult.Start || exitCode > startConfiguration.SuccessResult.End)
                {
                    // Create exception
                    var exception = new PublishingException(
                        String.Format(Resources.SR_ExternalEngine_DoRemoveFile_Error_removing, remoteFilePath));

                    // Write properties to exception
                    exception.Data["Remote file path"] = remoteFilePath;
                    // Unlike the send methods, the message text comes from resources and holds
                    // only the path. The exit code and the output are stored only in Data.
                    exception.Data["Exit code"] = exitCode;
                    exception.Data["Exit time"] = exitTime;
                    exception.Data["Recorded output"] = recordedOutput;

                    // Abort
                    throw exception;
                }
            }

            return result;    
        }

        /// <summary>
        /// Check if file exists
        /// </summary>
        /// <param name="information">File exists information structure</param>
        /// <returns>File exists result structure</returns>
        protected override FileExistsResult DoFileExists(FileExistsInformation information)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Remove folder
        /// </summary>
        /// <param name="information">Remove folder information structure</param>
        /// <returns>Remove folder result structure</returns>
        protected override RemoveFolderResult DoRemoveFolder(RemoveFolderInformation information)
        {
            // Only {DestinationFolderName} and the base folder placeholders get real values here.
            // Every other placeholder is replaced with nothing.
            var result = new RemoveFolderResult();

            // Remove all folders
            foreach (string remoteFolderPath in information.RemoteFolderPaths)
            {
                // Set source and destination path and name
                var sourceFolderPath = remoteFolderPath;

                // Generate configuration for process start
                var startConfiguration = ReplacePlaceholders(
                    (ExternalProcessStartConfiguration)Configuration.RemoveFolderCommand.Clone(), 
                    null, 
                    null,
                    null,
                    information.LocalRootFolderPath, 
                    null, 
                    sourceFolderPath,
                    null);

                // Execute process
                Process process;
                string recordedOutput;
                // RemoveFolderCommand is cloned for each folder, so its template is never
                // overwritten.
                result = (RemoveFolderResult)DoExecuteProcess(result, startConfiguration, out process, out recordedOutput);
                if (result.WasCancelled)
                    return result; // Has been canceled'
                int exitCode = process.ExitCode;
                var exitTime = process.ExitTime;

                // Check success result
                if (exitCode < startConfiguration.SuccessResult.Start || exitCode > startConfiguration.SuccessResult.End)
                {
                    // Create exception
                    var exception = new PublishingException(
                        String.Format(Resources.SR_ExternalEngine_DoRemoveFolder_Error_removing, remoteFolderPath));

                    // Write properties to exception
                    exception.Data["Remote folder path"] = remoteFolderPath;
                    exception.Data["Exit code"] = exitCode;
                    exception.Data["Exit time"] = exitTime;
                    exception.Data["Recorded output"] = recordedOutput;

                    // Abort
                    throw exception;
                }
            }
            return result;
        }

        /// <summary>
        /// Execute command
        /// </summary>
        /// <param name="information">Execute command information structure</param>
        /// <returns>Execute command result structure</returns>
        protected override ExecuteCommandResult DoExecuteCommand(ExecuteCommandInformation information)
        {
            // Free-form commands are not supported. Only the fixed send and remove commands run
            // external programs.
            throw new NotImplementedException(Resources.SR_ExternalEngine_DoExecuteCommand_NotSupported);
        }

        /// <summary>
        /// Close
        /// </summary>
        /// <param name="information">Close information</param>
        /// <returns>Close result</returns>
        protected override CloseResult DoClose(CloseInformation information)
        {
            var result = new CloseResult();

            // Configuration may be null if Close runs before Configure. The check avoids a
            // NullReferenceException in that case.
            if (Configuration != null && Configuration.UseImpersonation)
                lock (_imp) _imp.Undo();

            return result;
        }

        /// <summary>
        /// Dispose internal objects
        /// </summary>
        protected override void DoDispose()
        {
 	        // Undo runs after base disposal and only when impersonation is set. This reverts the
 	        // account switch even if DoClose was never reached.
 	        base.DoDispose();
            if (Configuration != null && Configuration.UseImpersonation)
                lock (_imp) _imp.Undo(); // Just in case ...
        }
        #endregion

        #region Private helper methods
        /// <summary>
        /// Execute process
        /// </summary>
        /// <param name="result">Last result status</param>
        /// <param name="cmd">Start options</param>
        /// <param name="process">Executed process</param>
        /// <param name="recordedOutput">Recorded manageOutput</param>
        /// <returns>Latest result status</returns>
        private BaseResult DoExecuteProcess(BaseResult result, ExternalProcessStartConfiguration cmd, out Process process, out string recordedOutput)
        {
            // Create start information
            var processStartInfo = new ProcessStartInfo
            {
                FileName = cmd.ProgramFilePath,
                Arguments = cmd.ProgramArguments,
                LoadUserProfile = true,
                WindowStyle = (ProcessWindowStyle) cmd.InitialWindowState,
                WorkingDirectory = cmd.ProgramStartFolder,
                UseShellExecute = false,
                ErrorDialog = true,
                RedirectStandardOutput = true,
                RedirectStandardError  = true
            };

            // Hidden window means no window at all
            if (cmd.InitialWindowState == WindowState.Hidden)
                processStartInfo.CreateNoWindow = true;

            // Run process with the impersonation credentials
            if (Configuration.UseImpersonation)
            {
                // The program gets the credentials directly as well. This makes it start under the
                // configured account and not only on the impersonated thread. Starting a process
                // with a UserName needs UseShellExecute to be false, which it is.
                processStartInfo.Domain = Configuration.DomainName;
                processStartInfo.Password = Configuration.SecurePassword;
                processStartInfo.UserName = Configuration.UserName;
            }

            // Create process
            process = new Process
            {
                StartInfo = processStartInfo,
                EnableRaisingEvents = true,
            };

            // Start process
            process.Start();

            // Record and log output until the process has exited
            recordedOutput = String.Empty;
            // Every line from both streams is collected in order of reading and returned as a
            // single text for error reports.
            var builder = new StringBuilder(recordedOutput);
            // Standard error is read to its end alongside, so a program that fills it before
            // closing standard output doesn't block while standard output is read below.
            var errorReading = process.StandardError.ReadToEndAsync();
            StringReader errorLines = null;
            do
            {
                // Standard output is read line by line until the stream ends, which happens when
                // the program closes it, normally on exit.
                string standardOutput;
                while ((standardOutput = process.StandardOutput.ReadLine()) != null)
                {
                    // Each line goes to logging listeners and, if one is set, to the event sink.
                    // Both use the "EXT" category, so external program output can be told apart.
                    NotifyLogging(new LoggingEventArgs(
                        LoggingLevel.Info,
                        LoggingEventArgs.DirectionType.Informative, "EXT",
                        standardOutput));
                    if (Sink != null)
                        LogToSink(standardOutput, "EXT", LoggingLevel.Info,
                            LoggingEventArgs.DirectionType.Informative);
                    builder.AppendLine(standardOutput);
                }
                // Standard error is logged only after standard output has ended. Its lines are
                // logged at Error level, while standard output lines are logged at Info level.
                string errorOutput;
                errorLines = errorLines ?? new StringReader(errorReading.Result);
                while ((errorOutput = errorLines.ReadLine()) != null)
                {
                    NotifyLogging(new LoggingEventArgs(
                        LoggingLevel.Error,
                        LoggingEventArgs.DirectionType.Informative, "EXT",
                        errorOutput));
                    if (Sink != null)
                        LogToSink(errorOutput, "EXT", LoggingLevel.Error,
                            LoggingEventArgs.DirectionType.Informative);
                    builder.AppendLine(errorOutput);
                }
            }
            while (!process.HasExited);
            // The outer loop repeats until the process reports that it has exited. After that, the
            // ExitCode read by the callers is valid.
            recordedOutput = builder.ToString();

            return result;
        }

        /// <summary>
        /// Replace command placeholders
        /// </summary>
        /// <param name="configuration">Process start configuration</param>
        /// <param name="sourceFilePath">Source file path</param>
        /// <param name="sourceFolderPath">Source folder path</param>
        /// <param name="sourceFileName">Source file name</param>
        /// <param name="sourceBaseFolderPath">Source base folder path</param>
        /// <param name="destinationFilePath">Destination file path</param>
        /// <param name="destinationFolderPath">Destination folder path</param>
        /// <param name="destinationFileName">Destination file name</param>
        /// <returns>Updated process start configuration</returns>
        /// <remarks>
        /// Replacement overview:
        /// {SourceFilePath}            Source file path (when uploading)
        /// {SourceFolderName}          Source folder path (when uploading)
        /// {SourceFileName}            Source file name (when uploading)
        /// {DestinationFilePath}       Destination file path (when uploading)
        /// {DestinationFolderName}     Destination folder path (when uploading)
        /// {DestinationFileName}       Destination file name (when uploading)
        /// 
        /// Supported standard base folder placeholders:
        /// $(WebOutputBaseFolder)
        /// $(WebOutputBaseFolderCwRsync)  Converts drive letters and back slashs for cwRsync)
        /// </remarks>
        private static ExternalProcessStartConfiguration ReplacePlaceholders(
            ExternalProcessStartConfiguration configuration,
            string sourceFilePath, 
            string sourceFolderPath, 
            string sourceFileName, 
            string sourceBaseFolderPath, 
            string destinationFilePath, 
            string destinationFolderPath, 
            string destinationFileName)
        {
            // Placeholders are filled into the arguments, the program path and the start folder. A
            // template may therefore also choose the program or its working folder per item. The
            // configuration passed in is changed in place, which is why callers hand over a clone.
            configuration.ProgramArguments = ReplacePlaceholders(configuration.ProgramArguments, 
                                                                  sourceFilePath, sourceFolderPath, sourceFileName, 
                                                                  sourceBaseFolderPath, 
                                                                  destinationFilePath, destinationFolderPath, destinationFileName);
            configuration.ProgramFilePath = ReplacePlaceholders(configuration.ProgramFilePath,
                                                                 sourceFilePath, sourceFolderPath, sourceFileName,
                                                                 sourceBaseFolderPath,
                                                                 destinationFilePath, destinationFolderPath, destinationFileName);
            configuration.ProgramStartFolder = ReplacePlaceholders(configuration.ProgramStartFolder, 
                                                                    sourceFilePath, sourceFolderPath, sourceFileName, 
                                                                    sourceBaseFolderPath, 
                                                                    destinationFilePath, destinationFolderPath, destinationFileName);
            return configuration;    
        }

        /// <summary>
        /// Replace text placeholders
        /// </summary>
        /// <param name="text">Text to change</param>
        /// <param name="sourceFilePath">Source file path</param>
        /// <param name="sourceFolderPath">Source folder path</param>
        /// <param name="sourceFileName">Source file name</param>
        /// <param name="sourceBaseFolderPath">Source base folder path</param>
        /// <param name="destinationFilePath">Destination file path</param>
        /// <param name="destinationFolderPath">Destination folder path</param>
        /// <param name="destinationFileName">Destination file name</param>
        /// <returns>Updated text</returns>
        /// <remarks>
        /// Replacement overview:
        /// {SourceFilePath}            Source file path (when uploading)
        /// {SourceFolderName}          Source folder path (when uploading)
        /// {SourceFileName}            Source file name (when uploading)
        /// {DestinationFilePath}       Destination file path (when uploading)
        /// {DestinationFolderName}     Destination folder path (when uploading)
        /// {DestinationFileName}       Destination file name (when uploading)
        /// 
        /// Supported standard base folder placeholders:
        /// $(WebOutputBaseFolder)
        /// $(WebOutputBaseFolderCwRsync)  Converts drive letters and back slashs for cwRsync)
        /// </remarks>
        private static string ReplacePlaceholders(string text,
            string sourceFilePath,
            string sourceFolderPath,
            string sourceFileName,
            string sourceBaseFolderPath,
            string destinationFilePath,
            string destinationFolderPath,
            string destinationFileName)
        {
            // Check for no text
            if (String.IsNullOrEmpty(text))
                return text;

            // Source file placeholders            
            text = text.Replace("{SourceFilePath}", sourceFilePath);
            // The placeholder is named FolderName but receives the full folder path.
            text = text.Replace("{SourceFolderName}", sourceFolderPath);
            text = text.Replace("{SourceFileName}", sourceFileName);

            // Destination file placeholders            
            text = text.Replace("{DestinationFilePath}", destinationFilePath);
            // As on the source side, the DestinationFolderName placeholder receives a folder path
            // and not just a name.
            text = text.Replace("{DestinationFolderName}", destinationFolderPath);
            text = text.Replace("{DestinationFileName}", destinationFileName);

            // Set default base folder path where to use
            if (String.IsNullOrEmpty(sourceBaseFolderPath))
                sourceBaseFolderPath = sourceFolderPath;

            // Convert WebOutputBaseFolder with one method
            text = text.Replace("$(WebOutputBaseFolder)", sourceBaseFolderPath);

            // Convert WebOutputBaseFolder with a second, for C-RSync
            if (PathHelper.IsDriveLetterPath(sourceBaseFolderPath))
            {
                // Only the first character of the drive is used below. For example, C: becomes the
                // "c" segment of /cygdrive/c.
                string drive = PathHelper.GetDrive(sourceBaseFolderPath);
                // DirectoryExists checks the local disk, so the trailing backslash is added only
                // when the folder really exists. Without it, GetDirectory would treat the last
                // segment as a file name and drop it.
                if (ZlpIOHelper.DirectoryExists(sourceBaseFolderPath) && !sourceBaseFolderPath.EndsWith("\\"))
                    sourceBaseFolderPath = sourceBaseFolderPath + "\\";    // Folders need to end with backslash, to indicate the folder. Otherwise uses current folder instead
                // Worked example: C:\web\out becomes C:\web\out\. Its folder part turns into
                // /web/out/, which gives /cygdrive/c/web/out/.
                string folder = PathHelper.GetDirectory(sourceBaseFolderPath);
                folder = PathHelper.ConvertBackSlashsToForwardSlashs(folder);
                // The Cygwin-style path is needed by cwRsync, which does not understand Windows
                // drive letters or backslashes.
                string newBaseFolderPath = PathHelper.CombineVirtual("/cygdrive/", drive.Substring(0, 1), folder);
                text = text.Replace("$(WebOutputBaseFolderCwRsync)", newBaseFolderPath);
            }
            else
                text = text.Replace("$(WebOutputBaseFolderCwRsync)", sourceBaseFolderPath);


            // Placeholders whose value was null or empty are removed. Text without any
            // placeholders comes back unchanged.
            return text;
        }

        #endregion


    }
}
