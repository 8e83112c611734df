/*
 * Estimates the pixel size a message text needs when drawn in the dialog font inside a given
 * maximum box. Text that looks like markup is first reduced to visible characters: formatting tags
 * are removed and line-break tags become newlines. The result is then measured with a DevExpress
 * text utility on a graphics context taken from the owning control.
 */
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.Utils.Text;
using SolsaRel.Skinning;

namespace SolsaRel.Specialized.MessageBox {
    internal static class TextMeasurer {
        public static Size MeasureText(Control owner, string text, Size maxSize) {
            text = prepareText(text);

            // The graphics object comes from the owner control and is disposed when the block
            // ends.
            using (Graphics g = owner.CreateGraphics()) {
                // NoClip is passed so the measured layout is not clipped to the formatting
                // rectangle.
                StringFormat format = new StringFormat {
                    FormatFlags = StringFormatFlags.NoClip
                };

                Size textMetrics = TextUtils.GetStringSize(g, text, SkinHelper.DialogNormalControlFont, format,
                    maxSize.Width, maxSize.Height);

                return new Size(textMetrics.Width, textMetrics.Height);
            }
        }

        /// <summary>
        /// Null or empty input becomes an empty string, and text that isHtml rejects is returned
        /// unchanged, untrimmed. Plain closing tags are removed literally, while opening tags that
        /// can carry values (href, color, backcolor, size, image) are removed with non-greedy
        /// patterns that stop at the first '&gt;'. Example: "&lt;b&gt;Hi&lt;/b&gt;&lt;br&gt;x"
        /// becomes "Hi", a newline, then "x".
        /// </summary>
        private static string prepareText(string text) {
            if (string.IsNullOrEmpty(text)) {
                return string.Empty;
            }

            if (!isHtml(text)) {
                return text;
            }

            text = text.Trim();
            text = text.Replace("<br>", Environment.NewLine);
            text = text.Replace("</color>", string.Empty);
            text = text.Replace("</backcolor>", string.Empty);
            text = text.Replace("</size>", string.Empty);
            text = text.Replace("</b>", string.Empty);
            text = text.Replace("</i>", string.Empty);
            text = text.Replace("</u>", string.Empty);
            text = text.Replace("</href>", string.Empty);
            text = Regex.Replace(text, "<href.*?>", string.Empty);
            text = Regex.Replace(text, "<color.*?>", string.Empty);
            text = Regex.Replace(text, "<backcolor.*?>", string.Empty);
            text = Regex.Replace(text, "<size.*?>", string.Empty);
            text = Regex.Replace(text, "<image.*?>", string.Empty);
            text = text.Replace("<b>", string.Empty);
            text = text.Replace("<i>", string.Empty);
            text = text.Replace("<u>", string.Empty);

            return text;
        }

        /// <summary>
        /// Text counts as markup only when it has a '&lt;' and the first '&gt;' comes after the
        /// first '&lt;'. Example: in "a &gt; b &lt; c" the '&lt;' is at 6 and the '&gt;' at 2, so
        /// the result is false; if there is no '&gt;' at all, index2 is -1, so the result is also
        /// false.
        /// </summary>
        private static bool isHtml(string text) {
            if (string.IsNullOrEmpty(text)) {
                return false;
            }

            int index1 = text.IndexOf('<');

            if (index1 < 0) {
                return false;
            }

            int index2 = text.IndexOf('>');

            if (index2 < index1) {
                return false;
            }

            return true;
        }
    }
}
