/*
 * A check-edit view info that puts an 8-pixel gap between the glyph and its text and turns the
 * focus rectangle off by default. Outside the designer it draws the check with MyCheckEditPainter,
 * built for the active look and feel.
 */
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using SolsaRel.Skinning.CustomCheckEdit;
using DevExpress.Utils.Drawing;

namespace SolsaRel.Skinning.CustomCheckEdit
{
	public class MyCheckEditViewInfo : CheckEditViewInfo
	{
		public MyCheckEditViewInfo(RepositoryItem item)
			: base(item)
		{ }

		protected override BaseCheckObjectInfoArgs CreateCheckArgs()
		{
			var args = base.CreateCheckArgs();

			args.TextGlyphIndent = 8;

			return args;
		} // CreateCheckArgs

		protected override BaseCheckObjectPainter CreateCheckPainter()
		{
			if (DesignModeHelper.IsDesignMode)
				return base.CreateCheckPainter();

			return new MyCheckEditPainter(LookAndFeel.ActiveLookAndFeel);
		} // CreateCheckPainter

		public override bool DefaultAllowDrawFocusRect
		{
			get
			{
				return false;
			}
		} // DefaultAllowDrawFocusRect

		protected override void CalcContentRect(System.Drawing.Rectangle bounds)
		{
			base.CalcContentRect(bounds);

			// When the focus rectangle is allowed, the content rectangle grows by 2 pixels on each
			// side. For example, 100x20 becomes 104x24, moved up and left by 2.
			if (AllowDrawFocusRect)
				fContentRect.Inflate(2, 2);
		} // CalcContentRect
	} // class MyCheckEditViewInfo
}
