/*
 * A footer button that can never take focus. Outside the designer it hides its focus rectangle and
 * leaves the tab order, and it paints through MyFormFooterSimpleButtonViewInfo. AllowFocus and
 * AllowGlyphSkinning are pinned to fixed values and hidden from the designer and from
 * serialization.
 */
using SolsaRel.Skinning.CustomButton.Normal;
using SolsaRel.Skinning.CustomTextEdit;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.ViewInfo;
using System.ComponentModel;

namespace SolsaRel.Skinning.CustomButton.Footer
{
	[DesignerAttribute(typeof(MyButtonCustomerDesigner))]
	public class MyFormFooterSimpleButton : SimpleButton, IMyButtonOffsetsProvider
	{
		/// <summary>
		/// Both offsets start as Point.Empty, which means no shift.
		/// </summary>
		public System.Drawing.Point InternalImageOffset
		{
			get;
			set;
		} // InternalImageOffset

		public System.Drawing.Point InternalCaptionOffset
		{
			get;
			set;
		} // InternalCaptionOffset

		protected override System.Windows.Forms.Padding DefaultMargin
		{
			get
			{
				return MySimpleButton.ButtonDefaultMargin;
			}
		} // DefaultMargin

		protected override void OnCreateControl()
		{
			base.OnCreateControl();

			if (!DesignMode)
			{
				this.ShowFocusRectangle = DefaultBoolean.False;

				TabStop = false;
			}

			// These run on every creation, in the designer too, so they overwrite any font or flag
			// values set earlier.
			Appearance.Font = SkinHelper.DialogButtonFont;

			AllowGlyphSkinning = DefaultBoolean.True;
			AllowFocus = false;
		} // OnCreateControl

		protected override BaseStyleControlViewInfo CreateViewInfo()
		{
			if (DesignModeHelper.IsDesignMode)
				return base.CreateViewInfo();

			return new MyFormFooterSimpleButtonViewInfo(this);
		} // CreateViewInfo

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override bool AllowFocus
		{
			get
			{
				return false;
			}
			// The value passed in is ignored and base.AllowFocus is always set to false.
			set
			{
				base.AllowFocus = false;
			}
		} // AllowFocus

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public DefaultBoolean AllowGlyphSkinning
		{
			get
			{
				return DefaultBoolean.True;
			}
			set
			{
				base.AllowGlyphSkinning = DefaultBoolean.True;
			}
		} // AllowGlyphSkinning
	} // class MyFormFooterSimpleButton
}
