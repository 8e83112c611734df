using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SolsaRel.Specialized.Custom;

namespace SolsaRel.Skinning.CustomWizardHandMade
{
    /// <summary>
    /// The wizard's top strip showing the current page's title, which MyWizardTabControl sets as
    /// its Text.
    /// </summary>
    public class MyWizardTopHeaderPanelControl : CustomUniColorPanel
    {
        private const int WantHeight = 46;

        public MyWizardTopHeaderPanelControl()
        {
            Dock = DockStyle.Top;
            Height = WantHeight;
            Padding = new Padding(12, 6, 7, 5);
            BackColor = SkinHelper.HeaderAreaBackgroundColor;
        }

        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get { return base.Text; }
            set
            {
                base.Text = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            var bounds = new Rectangle(Padding.Left, Padding.Top, ClientSize.Width - Padding.Horizontal, ClientSize.Height - Padding.Vertical);
            TextRenderer.DrawText(e.Graphics, Text, SkinHelper.NewWebsiteWizardHeaderFont, bounds, SkinHelper.DialogElementTextColor,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            e.Graphics.DrawLine(SkinHelper.GetUntranslatedPen(SkinHelper.FormElementThinBorderColor), 0, ClientSize.Height - 1, ClientSize.Width, ClientSize.Height - 1);
        }
    }
}
