// 027's Windows API declarations that MainController calls (missing from the part): the parent window's rectangle.
using System;
using System.Runtime.InteropServices;

namespace NorvoFen.Upgrading.MainConverter.Tools
{
  internal static class PInvokeHelper
  {
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
      public int Left;
      public int Top;
      public int Right;
      public int Bottom;
    }

    [DllImport("user32.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);
  }
}
