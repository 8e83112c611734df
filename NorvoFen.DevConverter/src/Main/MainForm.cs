/*
 * Runs a project-folder conversion from a window where the user picks a source folder and a
 * destination folder, and saves both paths to application settings on every convert and on
 * closing. updateUI keeps the convert button and the path inputs consistent with the worker state
 * and the typed paths, and is called on load, on each text change, after starting and after
 * finishing a run. A click hands a ProcessingInput to the BackgroundWorker. On the worker thread
 * the destination is redirected into a fresh subfolder before Processor.Process runs, and the
 * completion handler logs any error and the end time.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel;
using NorvoFen.DevConverter.Processing;
using NorvoFen.DevConverter.Properties;
using Ralvenor.VoyagerLibrary.Logging;
using System.Diagnostics;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.BackendRuntime.Helper;
using LinkLabel = System.Windows.Forms.LinkLabel;

namespace NorvoFen.DevConverter.Main
{
	public partial class MainForm : Form
	{
		/// <summary>
		/// Receives what Processor.Process returns for the latest run; it is written on the worker
		/// thread inside DoWork.
		/// </summary>
		ProcessingResult _result;

		public MainForm()
		{
			InitializeComponent();
		}

		private void moreInfosLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// The command is appended to the {DispatchUrl} placeholder, which BackendHelper
			// expands before Process.Start opens the resulting address.
			string urlStr = BackendHelper.ExpandBackendUrlPlaceholder("{DispatchUrl}?Cmd=" + "dev-converter-more-infos".Trim());
			Process.Start(urlStr);
		}
		private void MainForm_Load(object sender, EventArgs e)
		{
			CenterToScreen();
			Settings.Default.Reload();
			sourceFolderPathTextBox.Text = Settings.Default.SourceProjektFolderPath;
			destinationFolderPathTextBox.Text = Settings.Default.DestinationProjectFolderPath;
			// With no stored destination, a folder under the user's Personal folder is proposed;
			// it need not exist, since only the source is checked for existence.
			if (string.IsNullOrWhiteSpace(destinationFolderPathTextBox.Text))
				destinationFolderPathTextBox.Text = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Konvertierte ZP-Projekte");
			// Called explicitly because assigning Text raises TextChanged only when the value
			// actually changes, e.g. an empty setting into an empty box.
			updateUI();
		}
		private void updateUI()
		{
			// The source must exist on disk, while the destination only has to pass
			// DevPathHelper.IsValidPath; the IsBusy test also keeps RunWorkerAsync, which throws
			// on a busy worker, from being reached twice.
			buttonConvert.Enabled = !processingBackgroundWorker.IsBusy &&
				(!string.IsNullOrWhiteSpace(sourceFolderPathTextBox.Text) &&
				Directory.Exists(sourceFolderPathTextBox.Text.Trim()) &&
				(!string.IsNullOrWhiteSpace(destinationFolderPathTextBox.Text) && DevPathHelper.IsValidPath(destinationFolderPathTextBox.Text.Trim())));

			if (buttonConvert.Enabled)
			{
				// Trailing separators are removed first so "C:\A\" and "C:\A" (or "/a/" and "/a") count as the
				// same folder; converting a folder into itself stays blocked.
				string sourceFolderPath = sourceFolderPathTextBox.Text.Trim().TrimEnd('\\', '/');
				string destinationFolderPath = destinationFolderPathTextBox.Text.Trim().TrimEnd('\\', '/');
				if (sourceFolderPath.EqualsNoCase(destinationFolderPath))
					buttonConvert.Enabled = false;
			}
			// Locks every path input and browse button while a run is busy, so the paths cannot
			// change underneath it.
			sourceFolderPathTextBox.Enabled = destinationFolderPathTextBox.Enabled = sourceLabel.Enabled = destinationLabel.Enabled =
				buttonBrowseSource.Enabled = buttonBrowseDestination.Enabled = !processingBackgroundWorker.IsBusy;
		}
		private void sourceFolderPathTextBox_TextChanged(object sender, EventArgs e)
		{
			updateUI();
		}
		private void destinationFolderPathTextBox_TextChanged(object sender, EventArgs e)
		{
			updateUI();
		}
		private void buttonBrowseSource_Click(object sender, EventArgs e)
		{
			using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
			{
				folderBrowserDialog.SelectedPath = sourceFolderPathTextBox.Text.Trim();
				// The source must already exist, so the dialog offers no new-folder button; the
				// destination dialog does.
				folderBrowserDialog.ShowNewFolderButton = false;
				if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					sourceFolderPathTextBox.Text = folderBrowserDialog.SelectedPath;
			}
		}
		private void buttonBrowseDestination_Click(object sender, EventArgs e)
		{
			using (FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog())
			{
				folderBrowserDialog.SelectedPath = destinationFolderPathTextBox.Text.Trim();
				folderBrowserDialog.ShowNewFolderButton = true;
				if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					destinationFolderPathTextBox.Text = folderBrowserDialog.SelectedPath;
			}
		}
		private void buttonConvert_Click(object sender, EventArgs e)
		{
			// Saves the trimmed paths before the run, so they persist even if processing fails.
			store();
			logTextBox.Clear();
			TextBoxLogger.LogLine(logTextBox, "Gestartet {0}.", DateTime.Now);
			TextBoxLogger.LogLine(logTextBox, null);
			ProcessingInput processingInput = new ProcessingInput()
			{
				ParentWindowHandle = this.Handle,
				SourceFolderPath = sourceFolderPathTextBox.Text.Trim(),
				DestinationFolderPath = destinationFolderPathTextBox.Text.Trim(),
				LogLine = delegate(string text, object[] args) { TextBoxLogger.LogLine(logTextBox, text, args); }
			};
			// Runs DoWork on a worker thread; updateUI right after sees IsBusy as true and locks
			// the inputs.
			processingBackgroundWorker.RunWorkerAsync(processingInput);
			updateUI();
		}
		private void store()
		{
			Settings.Default.SourceProjektFolderPath = sourceFolderPathTextBox.Text.Trim();
			Settings.Default.DestinationProjectFolderPath = destinationFolderPathTextBox.Text.Trim();
			Settings.Default.Save();
		}
		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			store();
			// Closing is refused while a run is busy, but the paths are saved first either way.
			if (processingBackgroundWorker.IsBusy)
				e.Cancel = true;
		}
		private void processingBackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			ProcessingInput processingInput = (ProcessingInput)e.Argument;
			adjustDestinationFolder(processingInput);
			// An exception thrown here is not lost: BackgroundWorker passes it to
			// RunWorkerCompleted as e.Error.
			_result = Processor.Process(processingInput);
			e.Result = processingInput;
		}
		private static void adjustDestinationFolder(ProcessingInput input)
		{
			// The output always goes into a subfolder named after the source folder, so existing
			// content in the chosen destination is not mixed in. TrimEnd is needed because
			// Path.GetFileName returns an empty string for a path ending in a separator; e.g.
			// "C:\Work\MyProject\" gives "MyProject" and "D:\Out\MyProject".
			string sourceFolderName = Path.GetFileName(input.SourceFolderPath.TrimEnd('\\', '/'));   // e.g.  >>MyProject<<
			string destinationFolderPath = Path.Combine(input.DestinationFolderPath, sourceFolderName);
			// On a name clash, e.g. "D:\Out\MyProject" already present, the suffix is the current
			// DateTime.Now.Ticks value; if that folder exists too, a GUID in "N" format (32 hex
			// digits, no hyphens) is used instead.
			if (Directory.Exists(destinationFolderPath))
			{
				string s = string.Format("{0}-{1}", sourceFolderName, DateTime.Now.Ticks);
				string newDestinationFolderPath = Path.Combine(input.DestinationFolderPath, s);
				if (Directory.Exists(newDestinationFolderPath))
				{
					s = string.Format("{0}-{1:N}", sourceFolderName, Guid.NewGuid());
					newDestinationFolderPath = Path.Combine(input.DestinationFolderPath, s);
				}
				input.DestinationFolderPath = newDestinationFolderPath;
			}
			else
				input.DestinationFolderPath = destinationFolderPath;
		}
		private void processingBackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
		}
		private void processingBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Only the exception message is logged, not its type or stack trace.
			if (e.Error != null)
			{
				TextBoxLogger.LogLine(logTextBox, null);
				TextBoxLogger.LogLine(logTextBox, "Fehler:");
				TextBoxLogger.LogLine(logTextBox, e.Error.Message);
			}
			if (e.Cancelled)
			{
				TextBoxLogger.LogLine(logTextBox, null);
				TextBoxLogger.LogLine(logTextBox, "Abgebrochen.");
			}
			TextBoxLogger.LogLine(logTextBox, null);
			TextBoxLogger.LogLine(logTextBox, "Verarbeitung beendet {0}.", DateTime.Now);
			updateUI();
		}
	}
}
