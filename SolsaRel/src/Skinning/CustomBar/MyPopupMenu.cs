/*
 * A DevExpress popup menu that, the first time it is about to open, appends four spaces to the
 * caption of each submenu item linked directly in it, then recurses through the visible links of
 * those submenus so nested submenus are padded too. A per-instance flag keeps later popups from
 * padding the same captions again.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using DevExpress.XtraBars;

namespace SolsaRel.Skinning.CustomBar
{
    [Designer("DevExpress.XtraBars.Design.PopupMenuDesigner, DevExpress.XtraBars.v14.2.Design", typeof(IDesigner))]
    public class MyPopupMenu : PopupMenu
    {
        private const int BlankCount = 4;

        public MyPopupMenu()
        {
            initialize();
        }

        public MyPopupMenu(BarManager barManager)
            : base(barManager)
        {
            initialize();
        }

        public MyPopupMenu(IContainer container)
            : base(container)
        {
            initialize();
        }

        private void initialize()
        {
        }

        protected override void OnBeforePopup(CancelEventArgs e)
        {
            base.OnBeforePopup(e);
            addBlanksToSubMenus();
        }

        /// <summary>
        /// Set before the walk starts, so each menu instance pads captions once; without it every
        /// popup would append four more spaces.
        /// </summary>
        private bool _everAdded;

        private void addBlanksToSubMenus()
        {
            if (_everAdded)
            {
                return;
            }
            _everAdded = true;

            foreach (BarItemLink link in ItemLinks)
            {
                BarSubItemLink sublink = link as BarSubItemLink;
                if (sublink != null)
                {
                    doAddBlanksToSubMenus(sublink);
                }
            }
        }

        private static void doAddBlanksToSubMenus(BarCustomContainerItemLink link)
        {
            BarCustomContainerItem subItem = link.Item;
            // For example, a caption "Export" becomes "Export" followed by BlankCount (4) spaces.
            subItem.Caption = subItem.Caption + new string(' ', BlankCount);

            // Only visible links are followed, so a nested submenu that is hidden at this moment
            // is not padded.
            foreach (BarItemLink visibleLink in link.VisibleLinks)
            {
                BarSubItemLink visibleSubLink = visibleLink as BarSubItemLink;
                if (visibleSubLink != null)
                {
                    doAddBlanksToSubMenus(visibleSubLink);
                }
            }
        }
    }
}
