/*
 * Event data holding one XtraTabPage, given to the constructor and read-only from outside
 * afterwards.
 */
using System;
using DevExpress.XtraTab;

namespace SolsaRel.Skinning.CustomListBox.ArrowImage
{
    public class InitializeTabPageEventArgs : EventArgs
    {
        public InitializeTabPageEventArgs(XtraTabPage page)
        {
            TabPage = page;
        }

        public XtraTabPage TabPage { get; private set; }
    }
}
