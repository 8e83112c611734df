// Stand-in for Rebex's Scp client: uploads with SSH.NET's ScpClient and creates folders with "mkdir -p" over SSH.
using System;
using System.IO;
using Renci.SshNet;

namespace Rebex.Net
{
    public enum ScpState
    {
        Disconnected,
        Connected,
        Authenticated
    }

    public class Scp
    {
        private ConnectionInfo _info;
        private ScpClient _scp;
        private SshClient _ssh;
        private string _host;
        private int _port;

        public event EventHandler<ScpTransferProgressEventArgs> TransferProgress;

        public ILogWriter LogWriter { get; set; }
        public ScpState State { get; private set; }

        public void Connect(string serverName, int serverPort)
        {
            _host = serverName;
            _port = serverPort;
            State = ScpState.Connected;
        }

        public void Login(string userName, string password)
        {
            _info = SshLogin.Create(_host, _port, userName, password, null, null,
                e => { foreach (var item in e.Items) item.Response = password; },
                message => write("Banner: " + message));
            _scp = new ScpClient(_info);
            _scp.Uploading += (sender, e) => TransferProgress?.Invoke(this, new ScpTransferProgressEventArgs
            {
                BytesTransferred = e.Uploaded,
                Finished = e.Uploaded == e.Size,
                State = TransferState.Uploading,
                RemotePath = e.Filename
            });
            _scp.Connect();
            State = ScpState.Authenticated;
        }

        private void write(string message)
        {
            var writer = LogWriter;
            if (writer != null && LogLevel.Info >= writer.Level) writer.Write(LogLevel.Info, typeof(Scp), GetHashCode(), "SCP", message);
        }

        public void PutFile(Stream sourceStream, string remotePath)
        {
            write("Uploading " + remotePath + ".");
            _scp.Upload(sourceStream, remotePath);
        }

        /// <summary>
        /// Creates the folder and its parents; an existing folder is left as it is.
        /// </summary>
        public void CreateDirectory(string remotePath)
        {
            if (_ssh == null)
            {
                _ssh = new SshClient(_info);
                _ssh.Connect();
            }
            var command = _ssh.RunCommand("mkdir -p -- '" + remotePath.Replace("'", "'\\''") + "'");
            if (command.ExitStatus != 0) throw new IOException(command.Error);
        }

        public void Disconnect()
        {
            _scp?.Dispose();
            _ssh?.Dispose();
            _scp = null;
            _ssh = null;
            State = ScpState.Disconnected;
        }
    }
}
