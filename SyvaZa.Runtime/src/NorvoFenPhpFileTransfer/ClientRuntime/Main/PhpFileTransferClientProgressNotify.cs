// Part of NorvoFenPhpFileTransfer.ClientRuntime, the product's missing PHP file transfer client assembly, written here in 025 (see README).
using System;

namespace NorvoFenPhpFileTransfer.ClientRuntime.Main
{
    /// <summary>
    /// Asked between files whether the caller wants to stop.
    /// </summary>
    public interface IPhpFileTransferClientProgressNotify
    {
        bool WantCancel { get; }
    }

    /// <summary>
    /// Returns true when the caller wants to stop.
    /// </summary>
    public delegate bool PhpFileTransferClientProgressNotify();

    /// <summary>
    /// Offers a <see cref="PhpFileTransferClientProgressNotify"/> delegate as an
    /// <see cref="IPhpFileTransferClientProgressNotify"/>; the delegate runs on every read.
    /// </summary>
    public class PhpFileTransferClientProgressNotifyWrapper : IPhpFileTransferClientProgressNotify
    {
        private readonly PhpFileTransferClientProgressNotify _handler;

        public PhpFileTransferClientProgressNotifyWrapper(PhpFileTransferClientProgressNotify handler)
        {
            if (handler == null) throw new ArgumentNullException("handler");
            _handler = handler;
        }

        public bool WantCancel
        {
            get { return _handler(); }
        }
    }
}
