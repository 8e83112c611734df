using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SolsaRel.Skinning;
using SolsaRel.Skinning.CustomButton.Normal;
using SolsaRel.Skinning.CustomForm;
using SolsaRel.Skinning.CustomLabelEdit;

namespace SolsaRel.Specialized.MessageBox {
    /// <summary>
    /// The themed message box: icon, text sized to fit, and the buttons of the chosen set in the
    /// bottom panel. A button is clicked by mouse, by Enter/Escape, by its Alt mnemonic or by its
    /// key letter alone.
    /// </summary>
    public class MyMessageBoxTemplateForm : MyXtraForm {
        public const int MaximumFormWidth = 600;
        public const int MaximumFormHeight = 600;
        private const int MinimumTextWidth = 240;
        private const int Spacing = 12;
        private const int IconSize = 32;
        private static readonly Size ButtonSize = new Size(88, 26);

        private readonly PictureBox _iconBox;
        private readonly MyLabelControl _textLabel;
        private readonly FormBottomPanel _bottomPanel;
        private readonly Dictionary<Keys, MySimpleButton> _keyMap = new Dictionary<Keys, MySimpleButton>();

        public MyMessageBoxTemplateForm() {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            KeyPreview = true;
            StartPosition = FormStartPosition.CenterParent;

            _iconBox = new PictureBox { SizeMode = PictureBoxSizeMode.Zoom, Size = new Size(IconSize, IconSize), Location = new Point(Spacing, Spacing) };
            _textLabel = new MyLabelControl { Name = "textLabel", AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None };
            _bottomPanel = new FormBottomPanel { Dock = DockStyle.Bottom };

            Controls.Add(_textLabel);
            Controls.Add(_iconBox);
            Controls.Add(_bottomPanel);
        }

        /// <summary>
        /// The largest message box width on the control's screen resolution.
        /// </summary>
        public static int GetMaximumFormWidthScaled(Control control) {
            return (int)(MaximumFormWidth * getScale(control));
        }

        public static int GetMaximumFormHeightScaled(Control control) {
            return (int)(MaximumFormHeight * getScale(control));
        }

        private static float getScale(Control control) {
            using (Graphics g = control.CreateGraphics()) {
                return g.DpiX / 96f;
            }
        }

        public void Initialize(MyMessageBoxInformation info) {
            Text = info.Caption ?? string.Empty;

            Image icon = getIconImage(info.Icon);
            _iconBox.Image = icon;
            _iconBox.Visible = icon != null;
            int textLeft = icon != null ? _iconBox.Right + Spacing : Spacing;

            var buttons = createButtons(info.Buttons);
            int buttonsWidth = buttons.Count * (ButtonSize.Width + 6) - 6 + _bottomPanel.Padding.Horizontal;

            int maxTextWidth = GetMaximumFormWidthScaled(this) - textLeft - Spacing;
            int maxTextHeight = GetMaximumFormHeightScaled(this) - _bottomPanel.Height - 2 * Spacing;
            Size textSize = TextMeasurer.MeasureText(this, info.Text, new Size(maxTextWidth, maxTextHeight));

            _textLabel.AllowHtmlString = true;
            _textLabel.Text = info.Text ?? string.Empty;
            _textLabel.Location = new Point(textLeft, Spacing);
            _textLabel.Size = new Size(Math.Max(textSize.Width, MinimumTextWidth) + 2, Math.Max(textSize.Height, IconSize));

            int clientWidth = Math.Max(_textLabel.Right + Spacing, buttonsWidth);
            int clientHeight = Math.Max(_textLabel.Bottom, _iconBox.Visible ? _iconBox.Bottom : 0) + Spacing + _bottomPanel.Height;
            ClientSize = new Size(clientWidth, clientHeight);

            int x = ClientSize.Width - _bottomPanel.Padding.Right - ButtonSize.Width;
            for (int i = buttons.Count - 1; i >= 0; i--) {
                buttons[i].Location = new Point(x, (_bottomPanel.Height - ButtonSize.Height) / 2);
                x -= ButtonSize.Width + 6;
            }

            AcceptButton = buttons[0];
            MySimpleButton cancel = buttons.Find(b => b.DialogResult == DialogResult.Cancel);
            if (cancel != null) {
                CancelButton = cancel;
            } else if (buttons.Count == 1) {
                CancelButton = buttons[0];
            }
            ActiveControl = buttons[0];
        }

        protected override void OnKeyDown(KeyEventArgs e) {
            base.OnKeyDown(e);

            MySimpleButton button;
            if (e.Modifiers == Keys.None && _keyMap.TryGetValue(e.KeyCode, out button)) {
                e.Handled = true;
                button.PerformClick();
            }
        }

        private List<MySimpleButton> createButtons(MessageBoxButtons buttons) {
            var result = new List<MySimpleButton>();
            switch (buttons) {
                case MessageBoxButtons.OKCancel:
                    addButton(result, DialogResult.OK);
                    addButton(result, DialogResult.Cancel);
                    break;
                case MessageBoxButtons.AbortRetryIgnore:
                    addButton(result, DialogResult.Abort);
                    addButton(result, DialogResult.Retry);
                    addButton(result, DialogResult.Ignore);
                    break;
                case MessageBoxButtons.YesNoCancel:
                    addButton(result, DialogResult.Yes);
                    addButton(result, DialogResult.No);
                    addButton(result, DialogResult.Cancel);
                    break;
                case MessageBoxButtons.YesNo:
                    addButton(result, DialogResult.Yes);
                    addButton(result, DialogResult.No);
                    break;
                case MessageBoxButtons.RetryCancel:
                    addButton(result, DialogResult.Retry);
                    addButton(result, DialogResult.Cancel);
                    break;
                default:
                    addButton(result, DialogResult.OK);
                    break;
            }
            return result;
        }

        private void addButton(List<MySimpleButton> buttons, DialogResult dialogResult) {
            string text, keyLetter;
            switch (dialogResult) {
                case DialogResult.Cancel: text = SkinningResources.SR_Button_Cancel; keyLetter = SkinningResources.SR_KeyMap_Cancel; break;
                case DialogResult.Abort: text = SkinningResources.SR_Button_Abort; keyLetter = SkinningResources.SR_KeyMap_Abort; break;
                case DialogResult.Retry: text = SkinningResources.SR_Button_Retry; keyLetter = SkinningResources.SR_KeyMap_Retry; break;
                case DialogResult.Ignore: text = SkinningResources.SR_Button_Ignore; keyLetter = SkinningResources.SR_KeyMap_Ignore; break;
                case DialogResult.Yes: text = SkinningResources.SR_Button_Yes; keyLetter = SkinningResources.SR_KeyMap_Yes; break;
                case DialogResult.No: text = SkinningResources.SR_Button_No; keyLetter = SkinningResources.SR_KeyMap_No; break;
                default: text = SkinningResources.SR_Button_OK; keyLetter = SkinningResources.SR_KeyMap_OK; break;
            }

            var button = new MySimpleButton {
                Text = text,
                DialogResult = dialogResult,
                Size = ButtonSize,
                Anchor = AnchorStyles.Top | AnchorStyles.Right,
                TabIndex = buttons.Count
            };
            _bottomPanel.Controls.Add(button);
            buttons.Add(button);

            Keys key;
            if (!string.IsNullOrEmpty(keyLetter) && Enum.TryParse(keyLetter.Substring(0, 1).ToUpperInvariant(), out key) && !_keyMap.ContainsKey(key)) {
                _keyMap[key] = button;
            }
        }

        private static Image getIconImage(MessageBoxIcon icon) {
            switch (icon) {
                case MessageBoxIcon.Information: return SkinningResources.information;
                case MessageBoxIcon.Warning: return SkinningResources.exclamation;
                case MessageBoxIcon.Question: return SkinningResources.question;
                case MessageBoxIcon.Error: return SkinningResources.cross_circle;
                default: return null;
            }
        }
    }
}
