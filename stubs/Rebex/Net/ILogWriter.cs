// Stand-in for Rebex's log writer interface: receives the log lines of the Ftp, Sftp and Scp stand-ins.
using System;

namespace Rebex.Net
{
    public enum LogLevel
    {
        Verbose = 0,
        Debug,
        Info,
        Error,
        Off
    }

    public interface ILogWriter
    {
        LogLevel Level { get; set; }
        void Write(LogLevel level, Type objectType, int objectId, string area, string message);
        void Write(LogLevel level, Type objectType, int objectId, string area, string message, byte[] buffer, int offset, int length);
    }
}
