/*
 * Gives control forms a fixed left and right content indent of 4 px. Forms holding a
 * PopupContainerBarControl keep the base indents.
 */
using DevExpress.XtraBars;
using DevExpress.XtraBars.Controls;
using DevExpress.XtraBars.Forms;
using DevExpress.XtraBars.ViewInfo;

namespace SolsaRel.Skinning.CustomRibbon
{
	public class MyControlFormViewInfo : ControlFormViewInfo
	{
		public MyControlFormViewInfo(BarManager manager, BarDrawParameters parameters, ControlForm controlForm) : 
			base(manager, parameters, controlForm)
		{

		}

		protected override int CalcContentIndent(BarIndent indent)
		{
			if (ControlForm.ContainedControl is PopupContainerBarControl)
			{
				return base.CalcContentIndent(indent); // keep popup sizes intact
			}
			else
			{
				// Only the Left and Right indents are changed; every other indent comes from the
				// base class.
				switch (indent)
				{
					case BarIndent.Left:
					case BarIndent.Right:
						return 4;
					default:
						return base.CalcContentIndent(indent);
				}				
			}
		}
	}
}
