/*
 * Shows a cue (placeholder) label over a DevExpress ButtonEdit while its text is empty. The label
 * is a separate transparent label control placed in the parent container over the editor. It is
 * created when the handle is created, and it takes over any NullValuePrompt. The overridden change
 * handlers keep it in step: showHideLabel runs on text and visibility changes, changeLabelColor on
 * color, enabled and appearance changes, and repositionLabel on size, location and button changes.
 * Each helper does nothing while the label is null, so calls made before the label exists have no
 * effect.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.Utils.Menu;
using DevExpress.Utils;
using SolsaRel.Skinning.CustomTextEdit.Normal;

namespace SolsaRel.Skinning.CustomComboBoxEdit
                    {
    public class ExtendedManagedCueButtonEdit: ButtonEdit
        {
        #region Fields...
        /// <summary>
        /// This is a sibling of the editor in Parent.Controls, not a child. It stays null until
        /// createLabel runs with a non-null Parent.
        /// </summary>
        private MyTransparentLabelControlSpecialized _cueLabel;
        private string _cueText;
        private int _additionalCueOffsetX;
        #endregion Fields...

        protected override void OnCursorChanged(EventArgs e)
            {
            base.OnCursorChanged(e);

            if (_cueLabel != null)
                {
                _cueLabel.Cursor = this.Cursor;
                }
            // The cursor is copied to the label and the MaskBox so that the cursor looks the same
            // anywhere over the editor.
            MaskBox.Cursor = this.Cursor;
            }

        public override Cursor Cursor
            {
            get
                {
                return base.Cursor;
                }
            set
                {
                base.Cursor = value;

                if (_cueLabel != null)
                    {
                    _cueLabel.Cursor = value;
                    }
                MaskBox.Cursor = value;
                }
            }

        public ExtendedManagedCueButtonEdit()
            : base()
            {
            // Button changes also reposition the label, because its width is reduced by
            // ButtonsWidths.
            Properties.Appearance.Changed += new EventHandler(delegate(object param0, EventArgs param1)
                {
                    showHideLabel();
                    changeLabelColor();
                });
            Properties.Buttons.CollectionChanged += new System.ComponentModel.CollectionChangeEventHandler(delegate(object param0, System.ComponentModel.CollectionChangeEventArgs param1)
            {
                showHideLabel();
                changeLabelColor();
                repositionLabel();
            });
            }

        #region Props...

        [DefaultValue("")]
        [Localizable(true)]
        public string CueText
            {
            get { return _cueText; }
            set
                {
                // Before the label exists, the two calls below do nothing, and createLabel applies
                // the stored text later.
                _cueText = value;

                changeLabelText();
                repositionLabel();
                }
            }

        public override string Text
            {
            get
                {
                return base.Text;
                }
            set
                {
                base.Text = value;

                showHideLabel();
                }
            }

        public override Color BackColor
            {
            get
                {
                return base.BackColor;
                }
            set
                {
                base.BackColor = value;

                changeLabelColor();
                }
            }

        /// <summary>
        /// This is the summed width of the visible buttons, counting 28 for any visible button
        /// whose Width is 0 or less. For example, a visible 20-wide button plus a visible
        /// auto-width button gives 48, and invisible buttons add nothing.
        /// </summary>
        protected virtual int ButtonsWidths
            {
            get
                {
                int w = 0;

                foreach (EditorButton eb in Properties.Buttons)
                    {
                    if (eb.Visible == true)
                        {
                        if (eb.Width > 0)
                            {
                            w += eb.Width;
                            }
                        else
                            {
                            w += 28;
                            }
                        }
                    }

                return w;
                }
            }
        #endregion Props...

        #region Control events...
        protected override void OnBackColorChanged(EventArgs e)
            {
            base.OnBackColorChanged(e);

            changeLabelColor();
            }

        protected override void OnEnabledChanged(System.EventArgs e)
            {
            base.OnEnabledChanged(e);
            changeLabelColor();
            }
        protected override void OnEditValueChanged()
            {
            base.OnEditValueChanged();

            showHideLabel();
            }
        protected override void OnTextChanged(System.EventArgs e)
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

        protected override void OnVisibleChanged(System.EventArgs e)
            {
            base.OnVisibleChanged(e);
            showHideLabel();
            }

        protected override void OnLocationChanged(System.EventArgs e)
            {
            base.OnLocationChanged(e);
            repositionLabel();
            }

        /// <summary>
        /// A NullValuePrompt becomes CueText only if no CueText was set. The prompt is then cleared
        /// so the built-in prompt is not drawn together with the label. createLabel comes last so
        /// that the label picks up the text.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
            {
            base.OnHandleCreated(e);

            if (string.IsNullOrEmpty(Properties.NullValuePrompt) == false &&
                string.IsNullOrEmpty(CueText) == true)
                {
                CueText = Properties.NullValuePrompt;
                }

            Properties.NullValuePrompt = null;
            Properties.NullValuePromptShowForEmptyValue = false;

            createLabel();
            }
        #endregion Control events...

        #region Label
        /// <summary>
        /// createLabel is called from OnHandleCreated, so a Parent that is null at that point
        /// leaves the editor without a label. A repeated call does not create a second label but
        /// still refreshes visibility.
        /// </summary>
        private void createLabel()
            {
            if (_cueLabel == null)
                {
                if (this.Parent != null)
                    {
                    _cueLabel = new MyTransparentLabelControlSpecialized();
                    _cueLabel.Init(this);

                    // Important: first add it as a child to the parent container
                    this.Parent.Controls.Add(_cueLabel);

                    // Then change the label's color and its text
                    changeLabelColor();
                    changeLabelText();

                    // Only then can we rescale+reposition it...
                    repositionLabel();

                    // Then draw it onto the screen
                    _cueLabel.BringToFront();
                    }
                }

            // Finally make sure it is hidden if it needs to be...[but leave it in the Show state if it needs to be visible]
            showHideLabel();
            }

        /// <summary>
        /// y is at least 3. x is at least 3, then doubled, then AdditionalCueOffsetX is added. For
        /// example, a location of (2, 4) with offset 0 gives (6, 4), and with offset 5 gives (11,
        /// 4).
        /// </summary>
        protected virtual Point CalculateCueLabelPosition(Point location)
            {
            int y = Math.Max(3, location.Y);
            int x = Math.Max(3, location.X) * 2;

            return new Point(x + AdditionalCueOffsetX, y);
            }

        [DefaultValue(0)]
        public virtual int AdditionalCueOffsetX
            {
            get
                {
                return _additionalCueOffsetX;
                }
            set
                {
                _additionalCueOffsetX = value;

                repositionLabel();
                }
            }

        /// <summary>
        /// The first child control's location gives the offset. Top and Left are added because the
        /// label lives in the parent's coordinates. For example, Width 200, Height 24, pt (6, 4)
        /// and one 28-wide button give a label width of 200 - 6 - 8 - 28 = 158 and a height of 24 -
        /// 8 = 16.
        /// </summary>
        private void repositionLabel()
            {
            if (_cueLabel != null)
                {
                using (FocusPreserver fp = new FocusPreserver(this))
                    {
                    Point pt = CalculateCueLabelPosition(Controls[0].Location);

                    _cueLabel.Top = Top + pt.Y;
                    _cueLabel.Left = Left + pt.X;

                    _cueLabel.Width = Width - pt.X - 2 * pt.Y - ButtonsWidths;
                    _cueLabel.Height = Height - 2 * pt.Y;
                    }
                }
            }

        private void showHideLabel()
            {
            if (_cueLabel != null)
                {
                using (FocusPreserver fp = new FocusPreserver(this))
                    {
                    // Text that is only whitespace counts as non-empty and hides the label.
                    _cueLabel.Visible = (Visible == true && string.IsNullOrEmpty(Text) == true);
                    }
                }
            }

        private void changeLabelColor()
            {
            if (_cueLabel != null)
                {
                using (FocusPreserver fp = new FocusPreserver(this))
                    {
                    // The label's background copies the editor's BackColor so that it blends in.
                    // The Use* flags make the appearance apply these colors.
                    _cueLabel.Appearance.ForeColor = SkinHelper.CueTextColor;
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
                using (FocusPreserver fp = new FocusPreserver(this))
                    {
                    // A null CueText shows as an empty label, and other text is trimmed.
                    _cueLabel.Text = (CueText == null ? string.Empty : CueText.Trim());
                    }
                }
            }
        #endregion Label
        }
    }
