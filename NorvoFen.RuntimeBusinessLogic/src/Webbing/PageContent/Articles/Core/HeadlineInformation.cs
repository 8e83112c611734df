/*
 * Holds headline settings (text, alignment, level and color) and compares them by value. Equality
 * and the hash code both use all four strings, so equal instances hash alike. The extension
 * methods return a new instance with one field replaced and the others copied. A null source
 * instance yields an object where only the given field is set.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core
{
    public sealed class HeadlineInformation : IEquatable<HeadlineInformation>
    {
        public string Text { get; set; }
        public string Align { get; set; }
        public string Level { get; set; }
        public string Color { get; set; }

        public bool Equals(HeadlineInformation other)
        {
            if (other is null)
            {
                return false;
            }

            // string.Equals on two strings is ordinal and case-sensitive, and two nulls count as
            // equal. So "Left" and "left" differ, and two headlines with all fields null are
            // equal.
            return 
                string.Equals(Text, other.Text)
                && string.Equals(Align, other.Align) 
                && string.Equals(Level, other.Level) 
                && string.Equals(Color, other.Color);
        }
        public override bool Equals(object obj) 
            => obj is HeadlineInformation other && Equals(other);

        public override int GetHashCode()
        {
            unchecked // Overflow is fine, just wrap
            {
                var hash = 17;
                // A null field contributes 0. With all four fields null the steps give 17*23=391,
                // then 8993, 206839 and finally 4757297.
                hash = hash * 23 + (Text?.GetHashCode() ?? 0);
                hash = hash * 23 + (Align?.GetHashCode() ?? 0);
                hash = hash * 23 + (Level?.GetHashCode() ?? 0);
                hash = hash * 23 + (Color?.GetHashCode() ?? 0);
                return hash;
            }
        }

        public static bool operator ==(HeadlineInformation left, HeadlineInformation right)
        {
            // This check also covers both sides being null, which returns true before the null
            // test below can return false.
            if (ReferenceEquals(left, right))
            {
                return true;
            }
            if (left is null || right is null)
            {
                return false;
            }
            return left.Equals(right);
        }

        public static bool operator !=(HeadlineInformation left, HeadlineInformation right) => !(left == right);
    }

    public static class HeadlineInformationExtensions
    {
        /// <summary>
        /// A null info still produces a headline; only Text is set and the other fields stay null.
        /// </summary>
        public static HeadlineInformation CloneSetText(this HeadlineInformation info, string text)
            => new()
            {
                Text = text,
                Align = info?.Align,
                Level = info?.Level,
                Color = info?.Color
            };

        public static HeadlineInformation CloneSetAlign(this HeadlineInformation info, string align)
            => new()
            {
                Text = info?.Text,
                Align = align,
                Level = info?.Level,
                Color = info?.Color
            };

        public static HeadlineInformation CloneSetLevel(this HeadlineInformation info, string level)
            => new()
            {
                Text = info?.Text,
                Align = info?.Align,
                Level = level,
                Color = info?.Color
            };

        public static HeadlineInformation CloneSetColor(this HeadlineInformation info, string color)
            => new()
            {
                Text = info?.Text,
                Align = info?.Align,
                Level = info?.Level,
                Color = color
            };
    }
}
