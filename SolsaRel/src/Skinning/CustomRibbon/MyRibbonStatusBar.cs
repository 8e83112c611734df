/*
 * Ribbon status bar that, outside the designer, uses MyRibbonStatusBarViewInfo. It adds a tooltip
 * controller that only shows tips with a title, and restyles every item link with the status bar
 * font and text colour. The first restyling runs when the parent form loads; after that, each
 * change to the item links repeats it for all links.
 */
using System;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars;
using System.Windows.Forms;
using DevExpress.Utils;


namespace SolsaRel.Skinning.CustomRibbon
{
	public class MyRibbonStatusBar : RibbonStatusBar
	{

		/// <summary>
		/// Counts restyling passes; while it is zero the form has not loaded, and collection
		/// changes are ignored.
		/// </summary>
		private int _adjustItemLinksCount = 0;


		protected override DevExpress.XtraBars.Ribbon.ViewInfo.RibbonStatusBarViewInfo CreateViewInfo()
		{
			if (DesignModeHelper.IsDesignMode)
				return base.CreateViewInfo();
			return new MyRibbonStatusBarViewInfo(this);
		}


		/// <summary>
		/// Runs on every parent change, and each run adds another Load and CollectionChanged
		/// handler; none are removed.
		/// </summary>
		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);

			if (this.ToolTipController == null)
			{
				this.ToolTipController = new ToolTipController();
				ToolTipController.BeforeShow +=
					(sender, args) => args.Show = !string.IsNullOrEmpty(args.Title);
			}

			// If there is no form yet, no Load handler is attached, and collection changes stay
			// ignored until a later parent change finds one.
			Form parentForm = this.FindForm();
			if (parentForm != null)
			{
				parentForm.Load += 
					(param0, param1) => adjustItemLinks();
			}

			this.ItemLinks.CollectionChanged +=
				(sender, args) =>
				{
					if (_adjustItemLinksCount > 0)
					{
						adjustItemLinks();
					}
				};

		}


		private void adjustItemLinks()
		{
			foreach (BarItemLink link in this.ItemLinks)
			{
				BarItem item = link.Item;
				adjustItem(item);
			}
			_adjustItemLinksCount++;
		}


		private static void adjustItem(BarItem item)
		{
			adjustAppearances(item.Appearance);
			adjustAppearances(item.AppearanceDisabled);
			adjustAppearances(item.ItemAppearance.Disabled);
			adjustAppearances(item.ItemAppearance.Normal);
			adjustAppearances(item.ItemAppearance.Hovered);
			adjustAppearances(item.ItemAppearance.Pressed);
			// The colour is set after the fonts and applies only to the Appearance object, with
			// UseForeColor so it takes effect.
			item.Appearance.ForeColor = SkinHelper.MainFormRibbonStatusBarNormalTextColor;
			item.Appearance.Options.UseForeColor = true;
		}


		private static void adjustAppearances(AppearanceObject app)
		{
			app.Font = SkinHelper.MainFormStatusBarFont;
		}

	}

}
