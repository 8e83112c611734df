/*
 * Ribbon view info that always plugs in the custom item calculator. Outside the designer it also
 * plugs in the custom panel and page header view infos.
 */
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars.Ribbon.ViewInfo;
using DevExpress.Skins;
using DevExpress.XtraBars.Ribbon.Filtering;
using DevExpress.XtraBars.Ribbon.Drawing;
using DevExpress.XtraBars.Ribbon.TouchUI;

namespace SolsaRel.Skinning.CustomRibbon
{
	public class MyRibbonViewInfo : RibbonViewInfo
	{
		public MyRibbonViewInfo(RibbonControl ribbon)
			: base(ribbon)
		{
		}


		protected MyRibbonControl Ribbon
		{
			get
			{
				// Returns null when the ribbon is a plain RibbonControl; this property hides the
				// base one rather than overriding it.
				return base.Ribbon as MyRibbonControl;
			}
		}


		protected override RibbonItemViewInfoCalculator CreateItemCalculator()
		{
			// The calculator is used in the designer too, so glyph and button sizes are the same
			// there as at run time.
			return new MyRibbonItemViewInfoCalculator(this);
		}


		protected override RibbonPanelViewInfo CreatePanelInfo()
		{
			if (DesignModeHelper.IsDesignMode)
				return base.CreatePanelInfo();
			return new MyRibbonPanelViewInfo(this);
		}


		protected override RibbonPageHeaderViewInfo CreateHeaderInfo()
		{
			if (DesignModeHelper.IsDesignMode)
				return base.CreateHeaderInfo();
			return new MyRibbonPageHeaderViewInfo(this);
		}

	}

}
