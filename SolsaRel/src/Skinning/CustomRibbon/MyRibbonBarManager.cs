/*
 * Ribbon bar manager that, outside the designer, turns on full menus once loading finishes, and
 * supplies MyBarManagerHelpers as its helper; the paint style is passed through from the base
 * unchanged.
 */
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars.Styles;
using DevExpress.XtraBars.Utils;


namespace SolsaRel.Skinning.CustomRibbon
{
	public class MyRibbonBarManager : RibbonBarManager
	{

		public MyRibbonBarManager(RibbonControl ribbon)
			: base(ribbon)
		{
		}

		protected override void OnLoaded()
		{
			base.OnLoaded();
			if (!DesignModeHelper.IsDesignMode)
			{
				this.ShowFullMenus = true;
			}
		}


		protected override BarManagerPaintStyle PaintStyle
		{
			get
			{
				return base.PaintStyle;
			}
		}


		protected override BarManagerHelpers Helper
		{
			get
			{
				// A new helper object is built on every read of this property; nothing caches it.
				return new MyBarManagerHelpers(this);
			}
		}

	}


}
