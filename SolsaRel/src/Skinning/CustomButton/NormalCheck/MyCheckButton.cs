/*
 * A check button with the shared button margin and the normal dialog font. Once it is created
 * outside the designer it turns on WantDrawFocusRectangle, and it paints through
 * MyCheckButtonViewInfo.
 */
using DevExpress.LookAndFeel;
using SolsaRel.Skinning.CustomButton.Normal;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.ViewInfo;

namespace SolsaRel.Skinning.CustomButton.NormalCheck
{
	[DesignerAttribute(typeof(SolsaRel.Skinning.CustomTextEdit.MyButtonCustomerDesigner))]
	public class MyCheckButton : CheckButton
	{
		protected override System.Windows.Forms.Padding DefaultMargin
		{
			get
			{
				return MySimpleButton.ButtonDefaultMargin;
			}
		} // DefaultMargin

		/// <summary>
		/// Defaults to false, and it stays false in the designer unless it is set explicitly.
		/// </summary>
		public bool WantDrawFocusRectangle
		{
			get;
			set;
		} // WantDrawFocusRectangle

		protected override void OnCreateControl()
		{
			base.OnCreateControl();

			if (!DesignMode)
				WantDrawFocusRectangle = true;

			Appearance.Font = SkinHelper.DialogNormalControlFont;
		} // OnCreateControl

		protected override BaseStyleControlViewInfo CreateViewInfo()
		{
			if (DesignModeHelper.IsDesignMode)
				return base.CreateViewInfo();

			return new MyCheckButtonViewInfo(this);
		} // CreateViewInfo
	} // class MyCheckButton
}
