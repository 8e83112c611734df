/*
 * Bar manager paint style named "ASkin" that swaps in custom pieces: the button link painter, draw
 * parameters, primitives painter, the views and painters for submenu and popup container forms,
 * the submenu control's view info, and the check item's painter. Custom bar control infos are
 * added before the base registration, while the check item entry is replaced after it.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.Skins;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Controls;
using DevExpress.XtraBars.Forms;
using DevExpress.XtraBars.Painters;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars.Ribbon.Drawing;
using DevExpress.XtraBars.Styles;
using DevExpress.XtraBars.Utils;
using DevExpress.XtraBars.ViewInfo;
using SolsaRel.Skinning.CustomBar;

namespace SolsaRel.Skinning.CustomRibbon
{
	public class MySkinBarManagerPaintStyle : SkinBarManagerPaintStyle
	{

		public MySkinBarManagerPaintStyle(BarManagerPaintStyleCollection collection)
			: base(collection)
		{}


		public override string Name
		{
			get
			{
				return "ASkin";
			}
		}


		public override BarButtonLinkPainter CreateButtonItemLinkPainter()
		{
			return new MyBarButtonLinkPainter(this);
		}


		protected override void CreatePainters()
		{
			base.CreatePainters();
			// Assigned after base.CreatePainters so they replace the instances the base created.
			this.fDrawParameters = new MySkinBarDrawParameters(this);
			this.fPrimitivesPainter = new MyRibbonPrimitivesPrimitivesPainter(this);
		}


		protected override void RegisterBarInfo()
		{
			// These entries go into the collection ahead of the base's own registrations.
			this.BarInfoCollection.Add(new BarControlInfo(
				"SubMenuControlForm", typeof(SubMenuControlForm), typeof(MyControlFormViewInfo),
				new MySkinControlFormPainter(this)));
			this.BarInfoCollection.Add(new BarControlInfo(
				"PopupContainerControlForm", typeof(PopupContainerForm), typeof(MyNormalPopupContainerFormViewInfo),
				new MySkinControlFormPainter(this)));
			// The submenu control keeps the stock SkinBarSubMenuPainter and changes only its view
			// info type.
			this.BarInfoCollection.Add(new BarControlInfo("SubMenuControl", typeof(SubMenuBarControl),
				typeof(MySubMenuBarControlViewInfo), new SkinBarSubMenuPainter(this)));
			base.RegisterBarInfo();
		}


		protected override void RegisterItemInfo()
		{
			base.RegisterItemInfo();
			// Remove and Add replace the entry the base registered as "BarCheckItem"; the new one
			// keeps the name and item types and swaps in a custom link painter.
			this.ItemInfoCollection.Remove(this.ItemInfoCollection["BarCheckItem"]);
			this.ItemInfoCollection.Add(new BarItemInfo("BarCheckItem", "Check", 9, typeof(BarCheckItem),
				typeof(BarCheckItemLink), typeof(BarBaseButtonLinkViewInfo), new MyBarBaseButtonOffice2003LinkPainter(this), true, true));
		}
			
	}

}
