namespace NorvoFen.DevConverter.Main;

using System;
using System.Windows.Forms;

/// <summary>
/// Appends log lines to the window's log text box, from the UI thread or, through the box's own thread, from the
/// background worker.
/// </summary>
internal static class TextBoxLogger
{
	public static void LogLine(TextBox textBox, string text, params object[] args)
	{
		if (textBox.InvokeRequired)
		{
			textBox.Invoke(() => LogLine(textBox, text, args));
			return;
		}

		// Null text gives a blank line; without arguments the text is taken as it is.
		string line = text == null ? string.Empty : args == null || args.Length == 0 ? text : string.Format(text, args);
		textBox.AppendText(line + Environment.NewLine);
	}
}
