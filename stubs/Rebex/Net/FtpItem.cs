// Stand-in for Rebex's FTP listing: the items and their collection, looked up by name.
using System.Collections.Generic;
using System.Linq;
using Rebex.IO;

namespace Rebex.Net
{
    public class FtpItem : FileSystemItem
    {
    }

    public class FtpItemCollection : List<FtpItem>
    {
        public FtpItemCollection(IEnumerable<FtpItem> items) : base(items)
        {
        }

        /// <summary>
        /// The item of that name, or null.
        /// </summary>
        public FtpItem this[string name] => this.FirstOrDefault(item => item.Name == name);
    }
}
