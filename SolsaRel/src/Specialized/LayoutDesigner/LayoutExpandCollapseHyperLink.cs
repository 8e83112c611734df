/*
 * Provides a hyperlink-style toggle that switches between a collapsed and an expanded look and
 * reports each switch through ExpandCollapseChanged. Clicking the link, calling Toggle or setting
 * IsCollapsed all go through the IsCollapsed setter. That setter swaps the text and image and
 * re-aligns the control to its parent's right edge. The control's colors are pinned to the skin's
 * header colors whatever a caller assigns, and EventsPaused lets callers change the state without
 * the event being raised.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SolsaRel.Skinning;
using SolsaRel.Skinning.CustomHyperLinkEdit;
using SolsaRel.General;

namespace SolsaRel.Specialized.LayoutDesigner
{
    public class LayoutExpandCollapseHyperLink : MyColoredHyperLinkEdit, IEventPausable
    {
        /// <summary>
        /// Gap in pixels between the control's right edge and the parent's client right edge.
        /// </summary>
        private const int DistanceX = 18;
        private bool _isCollapsed;
        /// <summary>
        /// Re-entrancy guard: set only while ExpandCollapseChanged handlers run.
        /// </summary>
        private bool _isInsideIsCollapsed;

        public LayoutExpandCollapseHyperLink()
        {
            _isCollapsed = true;

            this.BackColor = SkinHelper.NewWebsiteWizardHeaderBackgroundColor;
            this.ForeColor = SkinHelper.NewWebsiteWizardHeaderTextColor;
            this.Properties.AllowGlyphSkinning = DevExpress.Utils.DefaultBoolean.False;
            // Clicks are routed to the toggle instead of being treated as a link to open.
            this.OpenLink += new DevExpress.XtraEditors.Controls.OpenLinkEventHandler(layoutExpandCollapseHyperLink_OpenLink);
        }

        /// <summary>
        /// Reserves 20 more pixels of width than the base editor would add.
        /// </summary>
        protected override int GetAddToWidth(int currentWidth)
        {
            return base.GetAddToWidth(currentWidth) + 20;
        }

        private void layoutExpandCollapseHyperLink_OpenLink(object sender, DevExpress.XtraEditors.Controls.OpenLinkEventArgs e)
        {
            IsCollapsed = !IsCollapsed;
            // Handled = true stops the editor's default link-opening behavior.
            e.Handled = true;
        }

        /// <summary>
        /// Font and fore color are applied with their Use flags set, so they take precedence over
        /// the skin's appearance defaults. The control then starts in the collapsed look, matching
        /// _isCollapsed = true from the constructor.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            this.Font = SkinHelper.DialogButtonFont;
            this.Properties.Appearance.Font = SkinHelper.DialogButtonFont;
            this.Properties.Appearance.Options.UseFont = true;
            this.Properties.Appearance.ForeColor = SkinHelper.NewWebsiteWizardHeaderTextColor;
            this.Properties.Appearance.Options.UseForeColor = true;

            configureForBeingCollapsed();
        }

        private void configureForBeingCollapsed()
        {
            // Turned on here, after the constructor set it off, so the skin can tint the state
            // image.
            this.Properties.AllowGlyphSkinning = DevExpress.Utils.DefaultBoolean.True;

            this.Text = SkinningResources.SelectOtherLayout;
            this.Properties.Image = SkinningResourcesHolder.X36;
            this.Properties.ImageAlignment = DevExpress.Utils.HorzAlignment.Near;
            positionInParent();
        }

        private void configureForBeingExpanded()
        {
            this.Properties.AllowGlyphSkinning = DevExpress.Utils.DefaultBoolean.True;

            this.Text = SkinningResources.Close;
            this.Properties.Image = SkinningResourcesHolder.X37;
            this.Properties.ImageAlignment = DevExpress.Utils.HorzAlignment.Near;
            positionInParent();
        }

        /// <summary>
        /// Right-aligns against the parent using the current Width. For example, a parent client
        /// right of 400 and a Width of 120 give Left = 400 - 120 - 18 = 262. Without a parent the
        /// position is left as is.
        /// </summary>
        private void positionInParent()
        {
            Control parent = this.Parent;
            if (parent != null)
            {
                int leftPos = parent.ClientRectangle.Right - Width - DistanceX;
                Left = leftPos;
            }
        }

        public event EventHandler ExpandCollapseChanged;

        public void Toggle()
        {
            IsCollapsed = !IsCollapsed;
        }

        /// <summary>
        /// The setter always reapplies the look and raises the event, even when the value is
        /// unchanged.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsCollapsed
        {
            get
            {
                return this._isCollapsed;
            }
            set
            {
                _isCollapsed = value;

                if (value)
                {
                    configureForBeingCollapsed();
                }
                else
                {
                    configureForBeingExpanded();
                }

                // A handler that sets IsCollapsed again still changes the look, but no nested
                // event is raised for it.
                if (!_isInsideIsCollapsed)
                {
                    _isInsideIsCollapsed = true;
                    try
                    {
                        EventHandler handler = ExpandCollapseChanged;
                        // Paused events skip only the notification; the text and image have
                        // already been switched by this point.
                        if (handler != null && !EventsPaused)
                        {
                            handler(this, EventArgs.Empty);
                        }
                    }
                    finally
                    {
                        _isInsideIsCollapsed = false;
                    }
                }
            }
        }

        /// <summary>
        /// Text is driven by the collapsed or expanded state, so it is hidden from the designer and
        /// not serialized.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override object EditValue
        {
            get
            {
                return base.EditValue;
            }
            set
            {
                base.EditValue = value;
            }
        }

        /// <summary>
        /// The getter ignores any stored value, and the setter discards its argument. For example,
        /// assigning Color.Red still leaves NewWebsiteWizardHeaderBackgroundColor in effect.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override Color BackColor
        {
            get
            {
                return SkinHelper.NewWebsiteWizardHeaderBackgroundColor;
            }
            set
            {
                base.BackColor = SkinHelper.NewWebsiteWizardHeaderBackgroundColor;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override Color ForeColor
        {
            get
            {
                return SkinHelper.NewWebsiteWizardHeaderTextColor;
            }
            set
            {
                base.ForeColor = SkinHelper.NewWebsiteWizardHeaderTextColor;
            }
        }

        /// <summary>
        /// Read only by the IsCollapsed setter, to hold back ExpandCollapseChanged.
        /// </summary>
        public bool EventsPaused { get; set; }
    }
}
