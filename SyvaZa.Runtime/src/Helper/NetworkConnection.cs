using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace SyvaZa.Runtime.Helper
{
    /// <summary>
    /// Connects a network share under the given credentials until <see cref="Restore"/>. Without a
    /// user name, or where Windows networking is not available (Mono on Linux, where a share is a
    /// mounted folder), the folder is reached as it is.
    /// </summary>
    internal class NetworkConnection
    {
        private string _remoteName;

        public void Use(string remoteName, string userName, string password)
        {
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(remoteName)) return;
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                Trace.WriteLine(string.Format("Connecting '{0}' as '{1}' is not available on this platform; using the folder as it is.", remoteName, userName));
                return;
            }
            Restore();
            var resource = new NetResource
            {
                Scope = ResourceScope.GlobalNetwork,
                Type = ResourceType.Disk,
                DisplayType = ResourceDisplaytype.Share,
                RemoteName = remoteName.TrimEnd('\\')
            };
            int error = WNetAddConnection2(resource, password, userName, 0);
            if (error != 0) throw new System.ComponentModel.Win32Exception(error);
            _remoteName = resource.RemoteName;
        }

        public void Restore()
        {
            if (_remoteName == null) return;
            WNetCancelConnection2(_remoteName, 0, true);
            _remoteName = null;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class NetResource
        {
            public ResourceScope Scope;
            public ResourceType Type;
            public ResourceDisplaytype DisplayType;
            public int Usage;
            public string LocalName;
            public string RemoteName;
            public string Comment;
            public string Provider;
        }

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetAddConnection2(NetResource netResource, string password, string userName, int flags);

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetCancelConnection2(string name, int flags, bool force);
    }
}
