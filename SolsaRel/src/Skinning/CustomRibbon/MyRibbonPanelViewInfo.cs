/*
 * Ribbon panel view info whose one change is to build each page group's view info as
 * MyRibbonPageGroupViewInfo, which carries the right alignment and caption hiding.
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
	public class MyRibbonPanelViewInfo : RibbonPanelViewInfo
	{

		public MyRibbonPanelViewInfo(RibbonViewInfo viewInfo)
			: base(viewInfo)
		{
		}


		protected override RibbonPageGroupViewInfo CreateGroupViewInfo(RibbonPageGroup group)
		{
			// The group's owner is the ribbon view info, not this panel.
			return new MyRibbonPageGroupViewInfo(this.ViewInfo, group);
		}

	}

}
