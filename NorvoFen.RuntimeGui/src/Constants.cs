// The Win32 message and system command numbers that 017's progress form handles.
namespace NorvoFen.RuntimeGui
{
    internal static class Constants
    {
        public const int WM_SYSCOMMAND = 0x0112;
        public const int SC_MOVE = 0xF010;
    }
}
