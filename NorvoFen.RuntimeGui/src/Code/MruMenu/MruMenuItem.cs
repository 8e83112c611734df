/*
 * A tool-strip menu entry that keeps a file path in Tag, separate from its displayed text and
 * click handler.
 */
using System.Windows.Forms;

namespace NorvoFen.RuntimeGui.Code.MruMenu
{
	public class MruMenuItem : ToolStripMenuItem
	{
		public MruMenuItem()
		{
			Tag = string.Empty;
		}

		public MruMenuItem(string fileName, string entryName, System.EventHandler eventHandler)
		{
			Tag = fileName;
			Text = entryName;
			Click += eventHandler;
		}

        public string FileName
        {
            // Yields null if Tag holds a non-string.
            get { return Tag as string; }
            set { Tag = value; }
        }
    }
}
