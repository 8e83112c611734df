/*
 * Runs an external printing tool as a child process and returns the PDF it writes.
 * ExecutePrintSynchronously checks for garbetor.exe and picks temporary paths.
 * generateParametersFile then writes the settings to a parameters file, and the tool runs with
 * that file's path as its only argument while the caller blocks. Deletion of the parameters file
 * is attempted whatever the outcome. The PDF is deleted only on failure.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using NorvoFen.Printing.MainConsole.Shared;

namespace NorvoFen.Printing.ClientLibrary
{
	public static class PrintingManager
	{
		public static PrintingResult ExecutePrintSynchronously(PrintingInformation info)
		{
			PrintingResult res = new PrintingResult();

			string printingExePath = Path.Combine(info.ExecutableFolderPath, "garbetor.exe");
			if(!File.Exists(printingExePath))
			{
				throw new Exception("Printing executable not found.");
			}

			string tempFolder = Path.GetTempPath();
			// Each name reads DateTime.Now.Ticks separately, so the numbers in the two names need
			// not match.
			string tempParamsFilePath = Path.Combine(tempFolder, string.Format("garbetor-{0}.parameters.txt", DateTime.Now.Ticks));
			string tempPdfFilePath = Path.Combine(tempFolder, string.Format("garbetor-{0}.pdf", DateTime.Now.Ticks));
			if (File.Exists(tempPdfFilePath))
				File.Delete(tempPdfFilePath);

			try
			{
				generateParametersFile(info, tempParamsFilePath, tempPdfFilePath);

				ProcessStartInfo procInfo = new ProcessStartInfo();
				procInfo.FileName = printingExePath;
				// The quotes keep a temp path with spaces as one argument.
				procInfo.Arguments = '\"' + tempParamsFilePath + '\"';

				// Redirecting the output streams requires UseShellExecute to be false.
				procInfo.UseShellExecute = false;
				procInfo.RedirectStandardOutput = true;
				procInfo.RedirectStandardError = true;

				procInfo.WindowStyle = ProcessWindowStyle.Hidden;
				procInfo.CreateNoWindow = true;

				using (Process process = new Process())
				{
					process.StartInfo = procInfo;
					process.EnableRaisingEvents = true;
					process.Start();

					// Stderr is read in the background while stdout is read, so a full stderr
					// buffer cannot stall the tool.
					var errorTask = process.StandardError.ReadToEndAsync();
					string outputData = process.StandardOutput.ReadToEnd();
					string errorData = errorTask.Result;

					Trace.TraceInformation(outputData);

					// Both streams have already been read to their end, so this wait only confirms
					// the exit.
					process.WaitForExit();

					int exitCode = process.ExitCode;
					// A zero exit code still counts as failure if the tool wrote anything but
					// whitespace to stderr.
					if (exitCode != 0 || !string.IsNullOrWhiteSpace(errorData))
					{
						Trace.TraceError(errorData);
						throw new PrintingException(exitCode, errorData);
					}
				}

				// On success the PDF stays on disk for the caller.
				res.TemporaryPdfFilePath = tempPdfFilePath;

				return res;
			}
			catch (Exception)
			{
				// Any failure, including PrintingException, deletes the partial PDF before
				// rethrowing with the original stack trace.
				safeDeleteFile(tempPdfFilePath);
				throw;
			}
			finally
			{
				safeDeleteFile(tempParamsFilePath);
			}
		}

		/// <summary>
		/// An IOException, such as a file still in use, is ignored, while other exceptions
		/// propagate.
		/// </summary>
		private static void safeDeleteFile(string filePath)
		{
			if(File.Exists(filePath))
			{
				try
				{
					File.Delete(filePath);
				}
				catch (IOException)
				{							
				}
			}
		}

		/// <summary>
		/// Each setting goes into the builder through AddIt under its ExchangeFileEntries key, in
		/// this fixed order. The PDF path comes from the caller, not from info.
		/// </summary>
		private static void generateParametersFile(PrintingInformation info, string tempParamsFilePath, string tempPdfFilePath)
		{
			StringBuilder sb = new StringBuilder();

			sb.AddIt(ExchangeFileEntries.Url, info.Urls);
			sb.AddIt(ExchangeFileEntries.Pdf, tempPdfFilePath);
			sb.AddIt(ExchangeFileEntries.Media, info.MediaType);
			sb.AddIt(ExchangeFileEntries.HeaderTitle, info.HeaderTitle);
			sb.AddIt(ExchangeFileEntries.FooterPageNumbers, info.PrintFooterPageNumbers);
			sb.AddIt(ExchangeFileEntries.PageMarginTop, info.MarginTop);
			sb.AddIt(ExchangeFileEntries.PageMarginBottom, info.MarginBottom);
			sb.AddIt(ExchangeFileEntries.PageMarginLeft, info.MarginLeft);
			sb.AddIt(ExchangeFileEntries.PageMarginRight, info.MarginRight);
			sb.AddIt(ExchangeFileEntries.LogFolderLocation, info.LogFolderLocation);

			// This overwrites any existing file at that path and writes the text as UTF-8.
			File.WriteAllText(tempParamsFilePath, sb.ToString());
		}
	}
}
