/*
 * Holds one record of a font family in use: the family name, how it is used, and the ID of the
 * element using it.
 */
using System.Diagnostics;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Usage
{
    [DebuggerDisplay("Family = {Family}, kind = {Kind}, using element ID = {UsingElementID}")]
    public sealed class FontUsage
    {
        public string Family
        {
            get; set;
        }

        public FontUsageKind Kind
        {
            get;
            set;
        }

        public int UsingElementID
        {
            get;
            set;
        }
    }
}
