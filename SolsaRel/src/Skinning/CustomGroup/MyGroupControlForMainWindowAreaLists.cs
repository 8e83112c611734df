/*
 * Provides a group control for list areas with zero padding that cannot be changed and a skin
 * caption font. Its captions are drawn in upper case inside text bounds widened by thirty percent.
 * Outside design mode, it paints with a custom skin painter.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using Padding = System.Windows.Forms.Padding;

namespace SolsaRel.Skinning.CustomGroup
{
    public class MyGroupControlForMainWindowAreaLists : GroupControl
    {
        /// <summary>
        /// A single zero padding instance serves both as the default padding and as the value the
        /// Padding property reports.
        /// </summary>
        private static readonly Padding DefPadding = new Padding(0, 0, 0, 0);

        public MyGroupControlForMainWindowAreaLists()
        {
            AppearanceCaption.Font = SkinHelper.DialogNormalControlFont;
            AppearanceCaption.Options.UseFont = true;
            CustomDrawCaption += MyGroupControl_CustomDrawCaption;
        }

        private static void MyGroupControl_CustomDrawCaption(object sender, GroupCaptionCustomDrawEventArgs e)
        {
            e.Info.Caption = e.Info.Caption.ToUpperInvariant();
            Rectangle originalBounds = e.Info.TextBounds;
            // Widens only the text width. For example, a width of 100 becomes 130, while X, Y and
            // Height stay the same.
            var newBounds = new Rectangle(originalBounds.X, originalBounds.Y,
                                          (int) (originalBounds.Width*1.3f), originalBounds.Height);
            e.Info.TextBounds = newBounds;
        }

        protected override Padding DefaultPadding
        {
            get { return DefPadding; }
        }

        public new Padding Padding
        {
            get { return DefPadding; }
            // Whatever value is assigned, the base padding is reset to zero.
            set { base.Padding = DefPadding; }
        }

        /// <summary>
        /// Hidden from the property grid and from designer serialization, so the caption font set
        /// in the constructor is not overwritten by values the designer wrote.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override AppearanceObject AppearanceCaption
        {
            get { return base.AppearanceCaption; }
        }

        protected override DevExpress.Utils.Drawing.ObjectPainter CreatePainter()
        {
            // At design time the stock painter is returned instead of the custom one.
            if (DesignModeHelper.IsDesignMode)
            {
                return base.CreatePainter();
            }

            return new
                       MySkinGroupObjectPainterForMainWindowAreaLists(this, LookAndFeel.ActiveLookAndFeel);
        }
    }
}
