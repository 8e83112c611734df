/*
 * Skin-based footer drop-down painter: text colour follows the owning button's state through the
 * footer check-button colour rule, and no focus rectangle is drawn.
 */
namespace SolsaRel.Skinning.CustomDropDownButton.Footer
{
    using System.Drawing;
    using DevExpress.Skins;
    using DevExpress.XtraEditors.Drawing;
    using CustomButton.FooterCheck;

    public class MyFormFooterSkinDropDownButtonPainter : SkinDropDownButtonPainter
    {
        private readonly MyFormFooterDropDownButton _owner;

        public MyFormFooterSkinDropDownButtonPainter(ISkinProvider lookAndFeel, MyFormFooterDropDownButton ownerControl) : base(lookAndFeel)
        {
            _owner = ownerControl;
        }

        protected override Color GetForeColor(EditorButtonObjectInfoArgs e)
        {
            // The owner's view-info state is used instead of e.State, so the owner must be set.
            var state = _owner.GetViewInfo().State;
            return MyFormFooterCheckButtonSkinEditorButtonPainter.DoGetForeColor(state);
        }

        /// <summary>
        /// Left empty so the footer button never shows a focus frame.
        /// </summary>
        protected override void DrawFocusRect(EditorButtonObjectInfoArgs e, Rectangle rect)
        {
        }
    }
}
