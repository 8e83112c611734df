// Stand-in for Manina.Windows.Forms.ImageListView: a WinForms ListView showing large icons, with the settings that 024 sets.
using System.Drawing;
using System.Windows.Forms;

namespace Manina.Windows.Forms
{
    public class ImageListView : ListView
    {
        public ImageListView()
        {
            View = View.LargeIcon;
        }

        public Font ColumnHeaderFont { get; set; }
        public Font GroupHeaderFont { get; set; }

        /// <summary>
        /// The size of the thumbnail cache on disk; the stand-in keeps no cache.
        /// </summary>
        public long PersistentCacheSize { get; set; }
    }
}
