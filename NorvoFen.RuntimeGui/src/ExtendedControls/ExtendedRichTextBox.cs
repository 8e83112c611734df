// The rich text box that 017's log view derives from: InsertLink writes a link as underlined "text#hyperlink", which OnLinkClicked splits again.
using System.Drawing;
using System.Windows.Forms;

namespace NorvoFen.RuntimeGui.ExtendedControls
{
    public class ExtendedRichTextBox : RichTextBox
    {
        public void InsertLink(string text, string hyperlink, int position)
        {
            string linkText = text + "#" + hyperlink;
            Select(position, 0);
            SelectedText = linkText;
            Select(position, linkText.Length);
            SelectionFont = new Font(Font, FontStyle.Underline);
            Select(position + linkText.Length, 0);
        }
    }
}
