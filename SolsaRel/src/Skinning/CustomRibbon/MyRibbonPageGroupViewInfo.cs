/*
 * Page group view info that moves groups whose Tag is the string "AlignRight" toward the ribbon's
 * right edge before the base lays them out. Outside the designer it also hides group captions.
 */
using System;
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
	public class MyRibbonPageGroupViewInfo : RibbonPageGroupViewInfo
	{
		public MyRibbonPageGroupViewInfo(RibbonViewInfo viewInfo, RibbonPageGroup group)
			: base(viewInfo, group)
		{
		}


		public override void CalcViewInfo(Rectangle bounds)
		{
			// object.Equals also handles a null Tag, which simply does not match.
			if (object.Equals(this.PageGroup.Tag, "AlignRight"))
			{
				// If the ribbon's right edge is 800 and the group's is 700, the gap is 100 and the
				// group moves 102 pixels, ending 2 pixels past the edge; gaps of 5 or less are
				// left as they are.
				int inverseOffset = this.ViewInfo.Bounds.Right - bounds.Right;
				if (inverseOffset > 5)
				{
					bounds.Offset(inverseOffset + 2, 0);
				}
			}
			
			base.CalcViewInfo(bounds);
		}


		protected override GroupObjectInfoArgs SetupDrawArgs()
		{
			if (DesignModeHelper.IsDesignMode)
				return base.SetupDrawArgs();

			GroupObjectInfoArgs result = base.SetupDrawArgs();
			result.ShowCaption = false;
			return result;
		}

	}

}
