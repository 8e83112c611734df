/*
 * A text editor that shows its cue text in a separate transparent label, placed as a sibling in
 * the parent's controls above the editor, in place of the built-in null-value prompt. When the
 * handle is created, any prompt is moved into CueText, the built-in prompt is cleared and the
 * label is built. From then on, size and location changes reposition the label, text and property
 * changes show or hide it, and color, enabled and appearance changes recolor it. Each helper does
 * nothing while the label is null.
 */
#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

#endregion

namespace SolsaRel.Skinning.CustomTextEdit.Normal
{
    public class ExtendedManagedCueTextEdit : TextEdit
    {
        /// <summary>
        /// Created once in createLabel and held in the parent's control collection rather than this
        /// editor's.
        /// </summary>
        private MyTransparentLabelControlSpecialized _cueLabel;
        private string _cueText;
        private int _additionalCueOffsetX;

        public ExtendedManagedCueTextEdit()
        {
            // Subscribed before the label exists; until then both handlers do nothing.
            Properties.Appearance.Changed += (s, e) =>
                                                 {
                                                     showHideLabel();
                                                     changeLabelColor();
                                                 };
        }

        [Localizable(true)]
        [DefaultValue("")]
        public string CueText
        {
            get { return _cueText; }
            set
            {
                _cueText = value;
                changeLabelText();
                repositionLabel();
            }
        }

        public override string Text
        {
            get { return base.Text; }
            set
            {
                base.Text = value;
                showHideLabel();
            }
        }

        public override Color BackColor
        {
            get { return base.BackColor; }
            set
            {
                base.BackColor = value;
                changeLabelColor();
            }
        }

        public override Cursor Cursor
        {
            get { return base.Cursor; }
            set
            {
                // The cursor is copied to the label and the inner mask box, so the pointer looks
                // the same over the cue text and the typing area.
                base.Cursor = value;
                if (_cueLabel != null)
                {
                    _cueLabel.Cursor = value;
                }
                MaskBox.Cursor = value;
            }
        }

        protected override void OnBackColorChanged(EventArgs e)
        {
            base.OnBackColorChanged(e);
            changeLabelColor();
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            changeLabelColor();
        }

        protected override void OnEditValueChanged()
        {
            base.OnEditValueChanged();
            showHideLabel();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            showHideLabel();
        }

        protected override void OnProperties_PropertiesChanged(object sender, EventArgs e)
        {
            base.OnProperties_PropertiesChanged(sender, e);
            changeLabelColor();
            showHideLabel();
        }

        protected override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();
            changeLabelColor();
            showHideLabel();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            repositionLabel();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            showHideLabel();
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            repositionLabel();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // A prompt set on Properties becomes CueText only when no CueText was given. The
            // built-in prompt is then switched off so that it does not draw alongside the label.
            if (!string.IsNullOrEmpty(Properties.NullValuePrompt) && string.IsNullOrEmpty(CueText))
            {
                CueText = Properties.NullValuePrompt;
            }
            Properties.NullValuePrompt = null;
            Properties.NullValuePromptShowForEmptyValue = false;
            // The label needs a parent, so no label is made here if the editor has none when its
            // handle is created.
            createLabel();
        }

        protected override void OnCursorChanged(EventArgs e)
        {
            base.OnCursorChanged(e);
            if (_cueLabel != null)
            {
                _cueLabel.Cursor = Cursor;
            }
            MaskBox.Cursor = Cursor;
        }

        private void createLabel()
        {
            // Adding the label to Parent puts it in the parent's coordinates, which is why
            // repositionLabel adds this editor's Top and Left. BringToFront keeps the label above
            // the editor.
            if (_cueLabel == null && Parent != null)
            {
                _cueLabel = new MyTransparentLabelControlSpecialized();
                _cueLabel.Init(this);
                Parent.Controls.Add(_cueLabel);
                changeLabelColor();
                changeLabelText();
                repositionLabel();
                _cueLabel.BringToFront();
            }
            showHideLabel();
        }

        /// <summary>
        /// The horizontal offset is twice the larger of 3 and the inner X, plus
        /// AdditionalCueOffsetX. The vertical offset is the larger of 3 and the inner Y. For an
        /// inner location of (2, 3) with no extra offset, this returns (6, 3).
        /// </summary>
        protected virtual Point CalculateCueLabelPosition(Point location)
        {
            var x = Math.Max(3, location.Y);
            var y = Math.Max(3, location.X) * 2;
            return new Point(y + AdditionalCueOffsetX, x);
        }

        [DefaultValue(0)]
        public virtual int AdditionalCueOffsetX
        {
            get { return _additionalCueOffsetX; }
            set
            {
                _additionalCueOffsetX = value;
                repositionLabel();
            }
        }

        private void repositionLabel()
        {
            if (_cueLabel != null)
            {
                using (var focus = new FocusPreserver(this))
                {
                    // Uses the first child control's location as the inset. Example: with p = (6,
                    // 3) on a 100 by 20 editor, the label sits 3 down and 6 right of the editor
                    // and is 88 wide and 14 high.
                    var p = CalculateCueLabelPosition(Controls[0].Location);
                    _cueLabel.Top = Top + p.Y;
                    _cueLabel.Left = Left + p.X;
                    _cueLabel.Width = Width - p.X - 2 * p.Y;
                    _cueLabel.Height = Height - 2 * p.Y;
                    // Without a border, the label is raised by one pixel.
                    if (BorderStyle == BorderStyles.NoBorder)
                        _cueLabel.Top -= 1;
                }
            }
        }

        private void showHideLabel()
        {
            if (_cueLabel != null)
            {
                using (new FocusPreserver(this))
                {
                    // The cue shows only while the editor is visible and its Text is null or
                    // empty.
                    _cueLabel.Visible = Visible && string.IsNullOrEmpty(Text);
                }
            }
        }

        private void changeLabelColor()
        {
            if (_cueLabel != null)
            {
                using (new FocusPreserver(this))
                {
                    _cueLabel.Appearance.ForeColor = SkinHelper.CueTextColor;
                    // The label's back color follows the editor's so it blends into the box; its
                    // fore color always comes from the skin.
                    _cueLabel.Appearance.BackColor = BackColor;
                    _cueLabel.Appearance.Options.UseForeColor = true;
                    _cueLabel.Appearance.Options.UseBackColor = true;
                }
            }
        }

        private void changeLabelText()
        {
            if (_cueLabel != null)
            {
                using (new FocusPreserver(this))
                {
                    // A null cue becomes empty, and surrounding whitespace is trimmed.
                    _cueLabel.Text = CueText == null ? string.Empty : CueText.Trim();
                }
            }
        }

        public void SetAlignment(DevExpress.Utils.HorzAlignment alignment)
        {
            Properties.Appearance.TextOptions.HAlignment = alignment;
            Properties.Appearance.Options.UseTextOptions = true;
            // If the label does not exist yet, only the editor gets this alignment; a label
            // created later keeps its own.
            if (_cueLabel != null)
            {
                _cueLabel.Appearance.TextOptions.HAlignment = alignment;
                _cueLabel.Appearance.Options.UseTextOptions = true;
            }
        }
    }
}
