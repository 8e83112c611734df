using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SolsaRel.Skinning.CustomButton.Normal;
using SolsaRel.Skinning.CustomForm;

namespace SolsaRel.Skinning.CustomWizardHandMade
{
    /// <summary>
    /// The wizard's bottom strip with the Back, Next, Finish and Cancel buttons, right-aligned in
    /// that order; a MyWizardTabControl beside it finds it and drives the buttons.
    /// </summary>
    public class MyWizardFooterPanelControl : FormBottomPanel
    {
        private const int ButtonSpacing = 8;
        private static readonly Size ButtonSize = new Size(96, 26);

        public MyWizardFooterPanelControl()
        {
            Dock = DockStyle.Bottom;
            PreviousButton = createButton("previousButton");
            NextButton = createButton("nextButton");
            FinishButton = createButton("finishButton");
            CancelButton = createButton("cancelButton");
            layoutButtons();
        }

        [Browsable(false)]
        public MySimpleButton PreviousButton { get; private set; }

        [Browsable(false)]
        public MySimpleButton NextButton { get; private set; }

        [Browsable(false)]
        public MySimpleButton FinishButton { get; private set; }

        [Browsable(false)]
        public MySimpleButton CancelButton { get; private set; }

        [DefaultValue(false)]
        public bool WantShowFinishButton { get; set; }

        public Point InitialPreviousButtonLocation => buttonLocation(3);
        public Point InitialNextButtonLocation => buttonLocation(2);
        public Point InitialFinishButtonLocation => buttonLocation(1);
        public Point InitialCancelButtonLocation => buttonLocation(0);

        protected override void OnResize(System.EventArgs e)
        {
            base.OnResize(e);
            if (CancelButton != null) layoutButtons();
        }

        /// <summary>
        /// Slot 0 is the rightmost button.
        /// </summary>
        private Point buttonLocation(int slotFromRight)
        {
            int x = ClientSize.Width - Padding.Right - (slotFromRight + 1) * (ButtonSize.Width + ButtonSpacing) + ButtonSpacing;
            int y = Padding.Top + (ClientSize.Height - Padding.Vertical - ButtonSize.Height) / 2;
            return new Point(x, y);
        }

        private void layoutButtons()
        {
            PreviousButton.Location = InitialPreviousButtonLocation;
            NextButton.Location = InitialNextButtonLocation;
            FinishButton.Location = InitialFinishButtonLocation;
            CancelButton.Location = InitialCancelButtonLocation;
        }

        private MySimpleButton createButton(string name)
        {
            var button = new MySimpleButton { Name = name, Size = ButtonSize, Anchor = AnchorStyles.Top | AnchorStyles.Right };
            Controls.Add(button);
            return button;
        }
    }
}
