// The Win32 and MSHTML interop declarations that the web browser files name (the context menu kinds and POINT).
using System.Runtime.InteropServices;

namespace NorvoFen.RuntimeGui.MiscTools
{
    public static class NativeMethods
    {
        public enum ContextMenuKind
        {
            Default = 0,
            Image = 1,
            Control = 2,
            Table = 3,
            TextSelect = 4,
            Anchor = 5,
            Unknown = 6
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int X;
            public int Y;
        }
    }
}
