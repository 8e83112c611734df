/*
 * A DevExpress check button for one page template entry, plus the skin painter that draws it. The
 * button takes its size, font, skin element and text colours from its owner's Dimensions. Outside
 * design mode its view info is a PageTemplateButtonViewInfo. The painter shifts the glyph by the
 * button's InternalImageOffset, picks one of four text colours from the checked and hot state, and
 * draws the skin element the owner names, with no focus rectangle.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Skins;
using DevExpress.Utils.Text;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using SolsaRel.Skinning;
using SolsaRel.Skinning.CustomButton.Normal;
using SolsaRel.Skinning.CustomTextEdit;
using Skin = DevExpress.Skins.Skin;
using SkinElement = DevExpress.Skins.SkinElement;

namespace SolsaRel.Specialized.PageTemplateSelection.Button
{
	[Designer(typeof(MyButtonCustomerDesigner))]
	public class PageTemplateButton : CheckButton, IMyButtonOffsetsProvider
	{
		internal PageTemplateElement AssociatedElement { get; private set; }

		internal PageTemplateSelectionControl Owner { get; private set; }

		public Point InternalImageOffset { get; set; }

		public Point InternalCaptionOffset { get; set; }

		public PageTemplateButton(PageTemplateElement associatedElement, PageTemplateSelectionControl owner)
		{
			AssociatedElement = associatedElement;
			Owner = owner;
			// Sizing reads Owner.Dimensions, so it is skipped in the designer.
			if (!DesignModeHelper.IsDesignMode)
			{
				calcButtonWidth();
			}
		}

		private void calcButtonWidth()
		{
			PageTemplatesDimensions dim = Owner.Dimensions;
			Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
			Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			Appearance.Options.UseTextOptions = true;
			Height = dim.SelectedHeight;
			Padding = new Padding(0);
			Margin = new Padding(0);
			BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;

			// Ampersands are doubled so they show literally instead of marking a mnemonic; the raw
			// text is what gets measured.
			Text = AssociatedElement.Text.Replace("&", "&&");
			Width = 10;
			Size textsize = calcSize(AssociatedElement.Text);
			// A positive SelectedWidth fixes the width; otherwise it is the measured text plus
			// padding on both sides, e.g. 60-pixel text with SelectedPaddingX 12 gives 84.
			int w = dim.SelectedWidth > 0 ? dim.SelectedWidth : textsize.Width + dim.SelectedPaddingX * 2;
			Width = w;
		}


		/// <summary>
		/// Font and focus settings are applied once the control has been created, after the base
		/// creation runs.
		/// </summary>
		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			PageTemplatesDimensions dim = Owner.Dimensions;
			Appearance.Font = dim.Font;
			AllowGlyphSkinning = DevExpress.Utils.DefaultBoolean.True;
			AllowFocus = false;
			TabStop = false;
		}

		private Size calcSize(string text)
		{
			using (Graphics g = CreateGraphics())
			{
				return TextUtils.GetStringSize(g, text, Owner.Dimensions.Font);
			}
		}

		protected override DevExpress.XtraEditors.ViewInfo.BaseStyleControlViewInfo CreateViewInfo()
		{
			if (DesignModeHelper.IsDesignMode)
			{
				return base.CreateViewInfo();
			}
			return new PageTemplateButtonViewInfo(this);
		}

		/// <summary>
		/// Always reports false and pushes false to the base, keeping the button out of keyboard
		/// focus; the attributes hide it from the designer and serialization.
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override bool AllowFocus
		{
			get
			{
				return false;
			}

			set
			{
				base.AllowFocus = false;
			}
		}

		/// <summary>
		/// Always reports True, and the setter forces True on the base whatever value is assigned.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public DevExpress.Utils.DefaultBoolean AllowGlyphSkinning
		{
			get
			{
				return DevExpress.Utils.DefaultBoolean.True;
			}

			set
			{
				base.AllowGlyphSkinning = DevExpress.Utils.DefaultBoolean.True;
			}
		}
	}

	public class PageTemplateButtonSkinEditorPainter : SkinEditorButtonPainter
	{
		private readonly PageTemplateButton _owner;

		public PageTemplateButtonSkinEditorPainter(ISkinProvider provider, PageTemplateButton owner) : base(provider)
		{
			_owner = owner;
			// The painter is built here from _owner, and again whenever the base calls
			// CreatePainter; outside design mode both give a MySkinElementPainter.
			fButtonPainter = doCreatePainter();
		}

		protected override void DrawKindImage(EditorButtonObjectInfoArgs e, Rectangle rect)
		{
			// The glyph rectangle is shifted by the button's InternalImageOffset.
			if (_owner != null)
			{
				rect.Offset(_owner.InternalImageOffset);
			}
			base.DrawKindImage(e, rect);
		}

		protected override DevExpress.Utils.Drawing.ObjectPainter CreatePainter()
		{
			return doCreatePainter();
		}

		private DevExpress.Utils.Drawing.ObjectPainter doCreatePainter()
		{
			if (DesignModeHelper.IsDesignMode)
			{
				return base.CreatePainter();
			}
			return new MySkinElementPainter(_owner);
		}

		protected override Color GetForeColor(EditorButtonObjectInfoArgs e)
		{
			if (_owner == null)
			{
				return SkinHelper.DialogButtonTextColor;
			}
			// Checked selects the Selected pair of colours, otherwise the Unselected pair; within
			// each pair, Hot state picks the hover colour. Without an owner the dialog button text
			// colour is used.
			DevExpress.Utils.Drawing.ObjectState state = _owner.GetViewInfo().State;
			if (_owner.Checked)
			{
				if (!state.HasFlag(DevExpress.Utils.Drawing.ObjectState.Hot))
				{
					return _owner.Owner.Dimensions.SelectedNormalTextColor;
				}
				return _owner.Owner.Dimensions.SelectedHoverTextColor;
			}
			else
			{
				if (!state.HasFlag(DevExpress.Utils.Drawing.ObjectState.Hot))
				{
					return _owner.Owner.Dimensions.UnselectedNormalTextColor;
				}
				return _owner.Owner.Dimensions.UnselectedHoverTextColor;
			}
		}

		protected override SkinElement GetSkinElement(EditorButtonObjectInfoArgs e, DevExpress.XtraEditors.Controls.ButtonPredefines kind)
		{
			if (DesignModeHelper.IsDesignMode || _owner == null)
			{
				return base.GetSkinElement(e, kind);
			}
			// The element comes from the common skin of the active default look and feel, looked
			// up by the owner's SkinElementName.
			Skin skin = DevExpress.Skins.CommonSkins.GetSkin(DevExpress.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel);
			SkinElement element = skin[_owner.Owner.Dimensions.SkinElementName];
			return element;
		}

		/// <summary>
		/// Left empty, so no focus rectangle is drawn.
		/// </summary>
		protected override void DrawFocusRect(EditorButtonObjectInfoArgs e, Rectangle rect)
		{
			
		}
	}

}
