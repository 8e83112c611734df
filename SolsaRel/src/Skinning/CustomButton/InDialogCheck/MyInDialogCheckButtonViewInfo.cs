/*
 * Supplies layout and painting info for an in-dialog check button. Outside design mode, the button
 * takes its look from one fixed element of the default skin rather than from the element the base
 * class requests. Its buttons are drawn by a painter bound to the owning button, which is stored
 * at construction for that purpose.
 */
using DevExpress.Skins;
using DevExpress.Skins.XtraForm;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.LookAndFeel;

namespace SolsaRel.Skinning.CustomButton.InDialogCheck
{
    /// <summary>
    /// InDialogCheck-Button-ViewInfo.
    /// </summary>
    public class MyInDialogCheckButtonViewInfo : SimpleButtonViewInfo
    {
        private readonly MyInDialogCheckButton _owner;

        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="owner"></param>
        public MyInDialogCheckButtonViewInfo(MyInDialogCheckButton owner)
            : base(owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Gibt den Skin-Bestandteil für das übergebene Tag zurück.
        /// </summary>
        /// <param name="commonElement"></param>
        /// <returns></returns>
        protected override SkinElement GetSkinElement(string commonElement)
        {
            if (DesignModeHelper.IsDesignMode)
            {
                return base.GetSkinElement(commonElement);
            }

            // The requested commonElement is not used here. Every call returns the same named
            // element from the common skin of the application-wide default look and feel, not from
            // the control's own look and feel.
            Skin currentSkin = CommonSkins.GetSkin(UserLookAndFeel.Default.ActiveLookAndFeel);
            SkinElement element = currentSkin["ButtonRalvenorInDialog"];
            return element;
        }

        protected override EditorButtonPainter GetButtonPainter()
        {
            // A new painter is created on each call, with null as the inner painter and the stored
            // owner.
            return new MyInDialogCheckButtonSkinEditorButtonPainter(null, _owner);
        }
    }
}
