// Stand-in for DevExpress.XtraEditors.SimpleButton: a push button (IButtonControl) drawn by its view info's button painter.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraEditors
{
    public class SimpleButton : BaseStyleControl, IButtonControl
    {
        private Image _image;
        private bool _isDefault;

        public SimpleButton()
        {
            SetStyle(ControlStyles.StandardClick | ControlStyles.StandardDoubleClick, true);
            SetStyle(ControlStyles.StandardDoubleClick, false);
        }

        public Image Image { get => _image; set { _image = value; LayoutChanged(); } }
        public SimpleButtonImageOptions ImageOptions => _imageOptions ?? (_imageOptions = new SimpleButtonImageOptions(this));
        private SimpleButtonImageOptions _imageOptions;
        public AppearanceObject AppearanceDisabled { get; } = new AppearanceObject();
        public AppearanceObject AppearanceHovered { get; } = new AppearanceObject();
        public AppearanceObject AppearancePressed { get; } = new AppearanceObject();
        public ImageList ImageList { get; set; }
        public int ImageIndex { get; set; } = -1;
        public ImageLocation ImageLocation { get; set; }
        public virtual DefaultBoolean AllowGlyphSkinning { get; set; } = DefaultBoolean.Default;
        public DefaultBoolean ShowFocusRectangle { get; set; } = DefaultBoolean.Default;
        public DialogResult DialogResult { get; set; }
        public BorderStyles ButtonStyle { get; set; }
        public bool AutoWidthInLayoutControl { get; set; }
        public bool AllowHtmlDraw { get; set; }
        public bool IsDefault => _isDefault;
        protected override Size DefaultSize => new Size(75, 23);

        protected override BaseStyleControlViewInfo CreateViewInfo() => new SimpleButtonViewInfo(this);
        protected override BaseControlPainter CreatePainter() => new SimpleButtonPainter();
        public new SimpleButtonViewInfo GetViewInfo() => (SimpleButtonViewInfo)ViewInfo;

        public void NotifyDefault(bool value) { _isDefault = value; LayoutChanged(); }
        public void PerformClick() { if (CanSelect || Enabled) OnClick(EventArgs.Empty); }

        protected override void OnClick(EventArgs e)
        {
            // The click handlers run first: Windows closes a modal form only after them, while Mono's
            // DialogResult setter raises the closing events at once.
            base.OnClick(e);
            var form = FindForm();
            if (form != null && DialogResult != DialogResult.None) form.DialogResult = DialogResult;
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (e.KeyCode == Keys.Space) PerformClick();
        }

        protected override bool ProcessMnemonic(char charCode)
        {
            if (CanSelect && IsMnemonic(charCode, Text)) { PerformClick(); return true; }
            return base.ProcessMnemonic(charCode);
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            using (var g = CreateGraphics())
            {
                var t = Size.Ceiling(Appearance.CalcTextSize(g, Text, 0));
                var w = t.Width + 20 + (Image?.Width + 4 ?? 0);
                return new Size(Math.Max(w, 20), Math.Max(t.Height + 10, Image?.Height + 6 ?? 0));
            }
        }
    }

    public class SimpleButtonImageOptions
    {
        private readonly SimpleButton _owner;
        internal SimpleButtonImageOptions(SimpleButton owner) { _owner = owner; }
        public Image Image { get => _owner.Image; set => _owner.Image = value; }
        public DefaultBoolean AllowGlyphSkinning { get => _owner.AllowGlyphSkinning; set => _owner.AllowGlyphSkinning = value; }
        public ImageLocation Location { get => _owner.ImageLocation; set => _owner.ImageLocation = value; }
        public ImageList ImageList { get => _owner.ImageList; set => _owner.ImageList = value; }
        public int ImageIndex { get => _owner.ImageIndex; set => _owner.ImageIndex = value; }
    }

    public enum ImageLocation { Default, TopCenter, TopLeft, TopRight, MiddleCenter, MiddleLeft, MiddleRight, BottomCenter, BottomLeft, BottomRight }

    public class CheckButton : SimpleButton
    {
        private bool _checked;
        [ThreadStatic] private static bool _inGroupChange;

        public event EventHandler CheckedChanged;
        public int GroupIndex { get; set; } = -1;
        public bool AllowAllUnchecked { get; set; }

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value) return;
                _checked = value;
                LayoutChanged();
                // Handlers that set Checked on the group's buttons again while a change runs
                // (re-selecting by index) change only the state, so the change does not recurse.
                if (_inGroupChange) return;
                _inGroupChange = GroupIndex >= 0;
                try
                {
                    if (value && GroupIndex >= 0 && Parent != null)
                        foreach (Control c in Parent.Controls)
                            if (c is CheckButton other && other != this && other.GroupIndex == GroupIndex && other._checked)
                            {
                                other._checked = false;
                                other.LayoutChanged();
                                other.OnCheckedChanged(EventArgs.Empty);
                            }
                    OnCheckedChanged(EventArgs.Empty);
                }
                finally
                {
                    if (GroupIndex >= 0) _inGroupChange = false;
                }
            }
        }

        protected virtual void OnCheckedChanged(EventArgs e) => CheckedChanged?.Invoke(this, e);

        protected override void OnClick(EventArgs e)
        {
            if (GroupIndex < 0 || !Checked || AllowAllUnchecked) Checked = !Checked;
            base.OnClick(e);
        }

        protected override BaseStyleControlViewInfo CreateViewInfo() => new CheckButtonViewInfo(this);
    }

    public class DropDownButton : SimpleButton
    {
        public object DropDownControl { get; set; }
        public bool ShowArrowButton { get; set; } = true;
        public bool ActAsDropDown { get; set; }
        public event EventHandler ArrowButtonClick;
        public event EventHandler ShowDropDownControl;

        protected override BaseStyleControlViewInfo CreateViewInfo() => new DropDownButtonViewInfo(this);
        protected override BaseControlPainter CreatePainter() => new SimpleButtonPainter();

        protected override void OnClick(EventArgs e)
        {
            if (ActAsDropDown) { ShowDropDown(); return; }
            base.OnClick(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (!ActAsDropDown && ShowArrowButton && e.Button == MouseButtons.Left && e.X >= Width - DropDownButtonViewInfo.ArrowWidth)
            {
                ArrowButtonClick?.Invoke(this, EventArgs.Empty);
                ShowDropDown();
            }
        }

        public void ShowDropDown()
        {
            ShowDropDownControl?.Invoke(this, EventArgs.Empty);
            var p = PointToScreen(new Point(0, Height));
            if (DropDownControl is IDXDropDownControl dx) dx.Show(null, p);
            else if (DropDownControl is ContextMenuStrip cms) cms.Show(p);
        }
    }

    public interface IDXDropDownControl
    {
        void Show(object manager, Point showPoint);
        void Hide();
        bool Visible { get; }
    }
}
