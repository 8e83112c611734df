// Stand-in for DevExpress.XtraEditors.LabelControl: a label drawn by its view info, with auto size and plain HTML links.
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraEditors
{
    public enum LabelAutoSizeMode { Default, None, Horizontal, Vertical }
    public enum LabelLineOrientation { Default, Horizontal, Vertical }

    public class LabelControl : BaseStyleControl
    {
        private static readonly Regex Tag = new Regex("<[^>]*>");
        private static readonly Regex Href = new Regex("<href\\s*=\\s*\"?([^\">]*)\"?\\s*>", RegexOptions.IgnoreCase);
        private LabelAutoSizeMode _autoSizeMode;

        public LabelControl()
        {
            SetStyle(ControlStyles.Selectable, false);
            TabStop = false;
            Appearance.Changed += (s, e) => AdjustSize();
        }

        public event HyperlinkClickEventHandler HyperlinkClick;

        public LabelAutoSizeMode AutoSizeMode { get => _autoSizeMode; set { _autoSizeMode = value; AdjustSize(); } }
        public bool AllowHtmlString { get; set; }
        public bool LineVisible { get; set; }
        public LabelLineOrientation LineOrientation { get; set; }
        public Image Image { get; set; }
        public bool UseMnemonic { get; set; } = true;
        public bool AutoEllipsis { get => Appearance.TextOptions.Trimming == Trimming.EllipsisCharacter; set => Appearance.TextOptions.Trimming = value ? Trimming.EllipsisCharacter : Trimming.Default; }
        public LabelControlAppearanceObject AppearanceHovered { get; } = new LabelControlAppearanceObject();

        /// <summary>The text as drawn: without HTML tags when AllowHtmlString is set.</summary>
        public string DisplayText => AllowHtmlString ? Tag.Replace(Text ?? string.Empty, string.Empty) : Text;

        protected override BaseStyleControlViewInfo CreateViewInfo() => new LabelControlViewInfo(this);
        protected override BaseControlPainter CreatePainter() => new LabelControlPainter();

        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); AdjustSize(); }
        protected override void OnParentChanged(EventArgs e) { base.OnParentChanged(e); AdjustSize(); }
        protected override Size DefaultSize => new Size(63, 13);
        protected override void OnFontChanged(EventArgs e) { base.OnFontChanged(e); AdjustSize(); }
        protected override void OnSizeChanged(EventArgs e) { base.OnSizeChanged(e); if (_autoSizeMode == LabelAutoSizeMode.Vertical) AdjustSize(); }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (!AllowHtmlString) return;
            var m = Href.Match(Text ?? string.Empty);
            if (m.Success)
                HyperlinkClick?.Invoke(this, new HyperlinkClickEventArgs { Link = m.Groups[1].Value, Text = DisplayText, MouseArgs = e });
        }

        private bool _adjusting;

        private void AdjustSize()
        {
            if (_adjusting || _autoSizeMode == LabelAutoSizeMode.None || !IsHandleCreated && Parent == null) return;
            _adjusting = true;
            try
            {
                var p = GetPreferredSize(new Size(_autoSizeMode == LabelAutoSizeMode.Vertical ? Width : 0, 0));
                if (_autoSizeMode == LabelAutoSizeMode.Vertical) Height = p.Height;
                else Size = p;
            }
            finally { _adjusting = false; }
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            using (var g = CreateGraphics())
            {
                var t = Size.Ceiling(Appearance.CalcTextSize(g, string.IsNullOrEmpty(DisplayText) ? " " : DisplayText, proposedSize.Width > 0 ? proposedSize.Width - Padding.Horizontal : 0));
                return new Size(t.Width + Padding.Horizontal + (Image?.Width ?? 0), Math.Max(t.Height, Image?.Height ?? 0) + Padding.Vertical);
            }
        }
    }

    public class LabelControlAppearanceObject : AppearanceObject { }
}
