/*
 * Non-skin painter for footer drop-down buttons that wraps another button painter, takes its text
 * colour from the owning button's current state, and draws no focus rectangle.
 */
namespace SolsaRel.Skinning.CustomDropDownButton.Footer
{
    using System.Drawing;
    using DevExpress.Utils.Drawing;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Drawing;
    using CustomButton.FooterCheck;

    public class MyFormFooterDropDownButtonPainter : DropDownButtonPainter
    {
        private readonly DropDownButton _owner;

        public MyFormFooterDropDownButtonPainter(EditorButtonPainter getPainter, DropDownButton owner) : base(getPainter)
        {
            _owner = owner;
        }

        protected override Color GetForeColor(EditorButtonObjectInfoArgs e)
        {
            // The state comes from the owner control rather than from e.State, so the colour
            // follows the whole button, using the same rule as footer check buttons.
            var state = _owner.GetViewInfo().State;
            return MyFormFooterCheckButtonSkinEditorButtonPainter.DoGetForeColor(state);
        }

        /// <summary>
        /// Left empty so no focus frame is drawn.
        /// </summary>
        protected override void DrawFocusRect(EditorButtonObjectInfoArgs e, Rectangle rect)
        {
        }
    }
}
