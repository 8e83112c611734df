using System.Collections.Generic;

namespace SyvaZa.Runtime.Main
{
    /// <summary>
    /// If you want to remove some folders, you can use this object. 
    /// </summary>
    public class RemoveFolderInformation : BaseInformation
    {
        /// <summary>
        /// All remote folder paths are relative to the <see cref="BaseInformation.RemoteRootPath"/> property!
        /// </summary>
        public IList<string> RemoteFolderPaths
        {
            // The live list is returned, not a copy, so entries added here are the ones later
            // read.
            get { return _remoteFolderPaths; }
        }

        /// <summary>
        /// Readonly and created inline, so RemoteFolderPaths is never null and starts empty;
        /// duplicates are kept as added.
        /// </summary>
        private readonly List<string> _remoteFolderPaths = new List<string>();

        /// <summary>
        /// If this property is true, folders are only removed when they are empty.
        /// </summary>
        public bool OnlyIfEmpty { get; set; }
    }
}
