/*
 * Shows a loading animation above a status label, and moves the animation down when the status
 * text is blank. The constructor works out the shift distance once. Text and StatusText then pass
 * every change through checkPositionLoadingImage, whose _isCollapsed flag keeps the shift from
 * being applied twice.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SolsaRel;
using SolsaRel.Skinning.CustomLabelEdit;
using SolsaRel.Skinning.CustomPictureBox;
using SolsaRel.Skinning.CustomUserControl;

namespace NorvoFen.RuntimeGui.MiscControls;

public partial class WizardProgressUserControlSimple : DevExpressXtraUserControlBase
{
    /// <summary>
    /// Pixels the picture moves down on collapse: half of the gap plus the label height, e.g. (28 +
    /// 19) / 2 = 23. It stays 0 in design mode.
    /// </summary>
    private readonly int _moveByY;
    private bool _isCollapsed;

    public WizardProgressUserControlSimple()
    {
        InitializeComponent();

        BackColor = Color.Transparent;

        if (!DesignModeHelper.IsDesignMode)
        {
            // Adjust the layout once
            var distance = statusLabel.Top - myLoadingBigPictureBox1.Bottom;
            _moveByY = (distance + statusLabel.Height) / 2;

            // Check if the layout should be adjusted
            checkPositionLoadingImage();
        }
    }


    /// <summary>
    /// Blank text hides the label and moves the picture down, and non-blank text undoes both. force
    /// skips the state check, so the shift is applied even when the control is already in that
    /// state.
    /// </summary>
    private void checkPositionLoadingImage(bool force = false)
    {
        if (string.IsNullOrWhiteSpace(statusLabel.Text))
        {
            if (_isCollapsed == false | force)
            {
                _isCollapsed = true;
                myLoadingBigPictureBox1.Top += _moveByY;
                statusLabel.Visible = false;
            }
        }
        else
        {
            if (_isCollapsed | force)
            {
                _isCollapsed = false;
                myLoadingBigPictureBox1.Top -= _moveByY;
                statusLabel.Visible = true;
            }
        }
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public override Color BackColor
    {
        // Always reports Transparent and ignores any assigned colour.
        get => Color.Transparent;
        set => base.BackColor = Color.Transparent;
    }

    public override string Text
    {
        get => statusLabel.Text;
        set
        {
            statusLabel.Text = value;
            checkPositionLoadingImage();
        }
    }

    public string StatusText
    {
        get => statusLabel.Text;
        set
        {
            statusLabel.Text = value;
            checkPositionLoadingImage();
        }
    }

    private void WizardProgressUserControlEx_Load(object? sender, EventArgs e)
    {
    }

    /// <summary>
    /// Shows the label even while collapsed, and does not update _isCollapsed.
    /// </summary>
    public void ShowProgressBar()
    {
        myLoadingBigPictureBox1.Visible = true;
        statusLabel.Visible = true;
    }

    public void HideProgressBar()
    {
        myLoadingBigPictureBox1.Visible = false;
        statusLabel.Visible = false;
    }
}
