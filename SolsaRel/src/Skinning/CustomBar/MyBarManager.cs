/*
 * A bar manager that, outside design mode, turns on glyph skinning when constructed and shows full
 * menus once loaded. It also creates its own selection info, which disables animation, and its own
 * helpers. In design mode each of these steps is skipped and the base classes are used, so the
 * designer keeps stock behavior.
 */
#region

using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.About;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Styles;
using DevExpress.XtraBars.Utils;
using DevExpress.XtraBars.ViewInfo;
using CommonSkins = DevExpress.Skins.CommonSkins;

#endregion

namespace SolsaRel.Skinning.CustomBar
{
    [
        LicenseProvider(typeof(DXWinLicenseProvider)),
        Designer("DevExpress.XtraBars.Design.BarManagerDesigner, DevExpress.XtraBars.v14.2.Design", typeof(System.ComponentModel.Design.IDesigner)),
        DXToolboxItemAttribute(true),
        ProvideProperty("PopupContextMenu", typeof (Control))
    ]
    public class MyBarManager : BarManager
    {
        public MyBarManager()
        {
            initialize();
        }

        public MyBarManager(IContainer container) : base(container)
        {
            initialize();
        }

        protected override void OnLoaded()
        {
            base.OnLoaded();

            // Set after base loading has finished, and only at run time.
            if (!DesignModeHelper.IsDesignMode)
            {
                // Changes the default context menu behavior
                ShowFullMenus = true;
            }
        }

        /// <summary>
        /// Both constructors call this, so glyph skinning is set whether or not a container is
        /// passed.
        /// </summary>
        private void initialize()
        {
            if (!DesignModeHelper.IsDesignMode)
            {
                AllowGlyphSkinning = true;
            }
        }

        protected override BarSelectionInfo CreateSelectionInfo()
        {
            // Swapping in MyBarSelectionInfo here is what turns off selection animation at run
            // time.
            return DesignModeHelper.IsDesignMode ? base.CreateSelectionInfo() : new MyBarSelectionInfo(this);
        }

        protected override BarManagerHelpers CreateHelpers()
        {
            return DesignModeHelper.IsDesignMode ? base.CreateHelpers() : new MyNormalBarManagerHelpers(this);
        }

        protected override BarManagerPaintStyle PaintStyle
        {
            get
            {
                var paintStyle = base.PaintStyle;
                return paintStyle;
            }
        }
    }
}
