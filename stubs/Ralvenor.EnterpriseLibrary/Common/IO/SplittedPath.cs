// Stand-in for the maker's Ralvenor.EnterpriseLibrary (SplittedPath): the parts of a file path.
using System.IO;

namespace Ralvenor.EnterpriseLibrary.Common.IO
{
    public class SplittedPath
    {
        private readonly string _path;

        public SplittedPath(string path)
        {
            _path = PathHelper.normalize(path) ?? string.Empty;
        }

        public string NameWithoutExtension
        {
            get { return Path.GetFileNameWithoutExtension(_path); }
        }

        /// <summary>
        /// The extension with its leading dot, or an empty string.
        /// </summary>
        public string Extension
        {
            get { return Path.GetExtension(_path); }
        }
    }
}
