/*
 * Page header view info that sets the page header text to the skin's normal content colour each
 * time a header painter is built. Outside the designer it also moves every header item 2 pixels
 * left and to 2 pixels below the top of the header rectangle.
 */
using System.Drawing;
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
	public class MyRibbonPageHeaderViewInfo : RibbonPageHeaderViewInfo
	{
		public MyRibbonPageHeaderViewInfo(RibbonViewInfo viewInfo)
			: base(viewInfo)
		{
		}


		protected override RibbonHeaderPainter CreateHeaderPainter()
		{
			this.ViewInfo.PaintAppearance.PageHeader.ForeColor = SkinHelper.MainFormRibbonContentNormalTextColor;
			// Without UseForeColor the assigned colour is ignored in favour of the default
			// appearance.
			this.ViewInfo.PaintAppearance.PageHeader.Options.UseForeColor = true;
			return base.CreateHeaderPainter();
		}


		protected override void CalcHeaderItemsLayout(Rectangle rect)
		{
			base.CalcHeaderItemsLayout(rect);
			if (DesignModeHelper.IsDesignMode)
				return;
			foreach (RibbonItemViewInfo item in this.PageHeaderItems)
			{
				Rectangle b = item.Bounds;
				// Only the position changes: an item at (300,5) in a header rectangle starting at
				// Y=0 ends up at (298,2) with its size kept.
				Rectangle bounds = new Rectangle(new Point(b.X - 2, rect.Y + 2), item.Bounds.Size);
				item.Bounds = bounds;
			}
		}
		
	}

}
