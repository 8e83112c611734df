/*
 * Helpers that tolerate a null ExifResult: one tests it for content, the other renders it as three
 * labelled lines.
 */
using System.Text;

namespace NorvoFen.RuntimeBase.Images.Exif
{
    public static class ExifResultExtensions
    {
        /// <summary>
        /// A whitespace-only title or caption counts as empty, as do null and empty keyword arrays.
        /// </summary>
        public static bool IsEmpty(this ExifResult er)
        {
            return
                er == null || (
                    string.IsNullOrWhiteSpace(er.Title) &&
                    string.IsNullOrWhiteSpace(er.Caption) &&
                    (er.Keywords == null || er.Keywords.Length == 0));
        }

        public static string Dump(this ExifResult er)
        {
            StringBuilder sb = new StringBuilder();

            // nameof is resolved at compile time, so a null er still produces the labels, with
            // empty values.
            sb.AppendLine($"{nameof(er.Title)}: „{er?.Title}“.");
            sb.AppendLine($"{nameof(er.Caption)}: „{er?.Caption}“.");
            // Keywords are joined with " | ", so a and b render as „a | b“.
            sb.AppendLine($"{nameof(er.Keywords)}: „{string.Join(" | ", er?.Keywords ?? [])}“.");

            return sb.ToString();
        }
    }
}
