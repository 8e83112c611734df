using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace SyvaZa.Runtime.Helper
{
    /// <summary>
    /// Runs the current thread under another Windows account until <see cref="Undo"/>. Without a
    /// user name, or where Windows logon is not available (Mono on Linux), the thread keeps the
    /// current account.
    /// </summary>
    internal class Impersonator
    {
        private WindowsImpersonationContext _context;
        private IntPtr _token = IntPtr.Zero;

        public void Impersonate(string userName, string domainName, string password)
        {
            if (string.IsNullOrEmpty(userName)) return;
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                Trace.WriteLine(string.Format("Impersonation of '{0}' is not available on this platform; running as the current user.", userName));
                return;
            }
            Undo();
            if (!LogonUser(userName, domainName, password, LoginType.Interactive, 0, out _token))
                throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
            _context = new WindowsIdentity(_token).Impersonate();
        }

        public void Undo()
        {
            if (_context != null)
            {
                _context.Undo();
                _context = null;
            }
            if (_token != IntPtr.Zero)
            {
                CloseHandle(_token);
                _token = IntPtr.Zero;
            }
        }

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool LogonUser(string userName, string domain, string password, LoginType logonType, int logonProvider, out IntPtr token);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr handle);
    }
}
