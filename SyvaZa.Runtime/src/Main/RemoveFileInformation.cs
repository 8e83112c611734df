using System.Collections.Generic;

namespace SyvaZa.Runtime.Main
{
    /// <summary>
    /// If you want to remove some files, you can use this object. 
    /// </summary>
    public class RemoveFileInformation : BaseInformation
    {
        /// <summary>
        /// All remote folder paths are relative to the <see cref="BaseInformation.RemoteRootPath"/> property!
        /// </summary>
        public IList<string> RemoteFilePaths
        {
            // The live list is returned, so entries added through RemoteFilePaths are kept in this
            // object.
            get { return _remoteFilePaths; }
        }

        /// <summary>
        /// Readonly and created inline, so the property never returns null; duplicates are not
        /// filtered.
        /// </summary>
        private readonly List<string> _remoteFilePaths = new List<string>();
    }
}
