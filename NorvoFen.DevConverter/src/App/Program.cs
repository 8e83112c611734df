/*
 * Starts the WinForms converter app. Exception handlers are hooked up first. The logging library
 * is then pointed at the executable's own .config file and configured. Finally the message loop
 * runs on MainForm.
 */
namespace NorvoFen.DevConverter.App;
using System;
using System.Threading;
using System.Windows.Forms;
using Ralvenor.VoyagerLibrary.Logging;
using System.Reflection;
using NorvoFen.DevConverter.Main;

internal static class Program
{
	[STAThread]
	static void Main()
	{
		bindExceptions();

		// The delegate appends ".config" to the executing assembly's path, so "C:\Tools\conv.exe"
		// gives "C:\Tools\conv.exe.config". It must be attached before ConfigureLogging reads it.
		LogCentral.FindConfigurationFilePath += delegate { return Assembly.GetExecutingAssembly().Location + ".config"; };

		LogCentral.Current.ConfigureLogging();

		Application.EnableVisualStyles();
		Application.SetCompatibleTextRenderingDefault(false);
		Application.Run(new MainForm());
	}

	private static void bindExceptions()
	{
		Application.ThreadException += delegate(object sender, ThreadExceptionEventArgs args) { doHandleException(args.Exception); };

		// SetUnhandledExceptionMode must run before any window exists, which is why bindExceptions
		// is called first in Main; CatchException sends UI-thread exceptions to ThreadException.
		Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
		AppDomain.CurrentDomain.UnhandledException += delegate(object sender, UnhandledExceptionEventArgs args) { doHandleException(args.ExceptionObject as Exception); };
	}

	private static void doHandleException(Exception e)
	{
		LogCentral.Current.LogError(e);
		MessageBox.Show(Form.ActiveForm, e.ToString(), "NorvoFen Developer Converter", MessageBoxButtons.OK, MessageBoxIcon.Error);
	}
}
