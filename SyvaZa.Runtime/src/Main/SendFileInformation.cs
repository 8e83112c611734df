using System.Collections.Generic;

namespace SyvaZa.Runtime.Main
{
    /// <summary>
    /// If you want to send some files, you can use this object.<br />
    /// <br />
    /// You fill the <see cref="BaseInformation.LocalRootPath"/> and add a few <see cref="SingleSendFileInformation"/>s to <see cref="Files"/>.
    /// </summary>
    public class SendFileInformation : BaseInformation
    {
        /// <summary>
        /// All remote folder paths are relative to the <see cref="BaseInformation.RemoteRootPath"/> property!
        /// </summary>
        public IList<SingleSendFileInformation> Files
        {
            get
            {
                // Each read sorts the live list in place by ordinal RemoteFolderPath, so entries
                // for the same folder end up adjacent. List.Sort is not stable, so files within
                // one folder may change order between reads; a null RemoteFolderPath sorts before
                // any string.
                _files.Sort((x, y) => string.CompareOrdinal(x.RemoteFolderPath, y.RemoteFolderPath));
                // The sorted live list is returned, so adding through it changes the backing list,
                // and the new item is only put in order on the next read.
                return _files;
            }
        }

        /// <summary>
        /// Created once and never replaced, so Files is never null and starts empty.
        /// </summary>
        private readonly List<SingleSendFileInformation> _files = new List<SingleSendFileInformation>();
    }

    /// <summary>
    /// Describes a single file that should be sent.
    /// </summary>
    public class SingleSendFileInformation
    {
        /// <summary>
        /// Absolute local file path, must lie in <see cref="BaseInformation.LocalRootPath"/>
        /// </summary>
        public string LocalFilePath { get; set; }
        /// <summary>
        /// Remote folder, can be relative (to <see cref="BaseInformation.RemoteRootPath"/>) or absolute (for example '/var/www').
        /// </summary>
        public string RemoteFolderPath { get; set; }
    }
}
