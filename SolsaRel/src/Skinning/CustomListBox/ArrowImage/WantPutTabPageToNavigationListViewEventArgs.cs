/*
 * Cancelable event data holding one XtraTabPage; a handler can set Cancel to signal that the page
 * should not be put in the navigation list.
 */
using System.ComponentModel;
using DevExpress.XtraTab;

namespace SolsaRel.Skinning.CustomListBox.ArrowImage
{
    public class WantPutTabPageToNavigationListViewEventArgs : CancelEventArgs
    {
        public WantPutTabPageToNavigationListViewEventArgs(XtraTabPage page)
        {
            TabPage = page;
        }

        public XtraTabPage TabPage { get; private set; }
    }
}
