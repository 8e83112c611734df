// Stand-in for DevExpress.XtraEditors progress bars: ProgressBarControl, MarqueeProgressBarControl, their repository items, view infos and painter.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraEditors.Controls
{
    public enum ProgressKind { Horizontal, Vertical }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemBaseProgressBar : RepositoryItem
    {
        public ProgressKind ProgressKind { get; set; }
        public bool ShowTitle { get; set; }
        public Color StartColor { get; set; }
        public Color EndColor { get; set; }
    }

    public class RepositoryItemProgressBar : RepositoryItemBaseProgressBar
    {
        public override string EditorTypeName => "ProgressBarControl";
        public int Minimum { get; set; }
        public int Maximum { get; set; } = 100;
        public int Step { get; set; } = 10;
        public bool PercentView { get; set; } = true;
    }

    public class RepositoryItemMarqueeProgressBar : RepositoryItemBaseProgressBar
    {
        public override string EditorTypeName => "MarqueeProgressBarControl";
        public int MarqueeAnimationSpeed { get; set; } = 100;
        public bool Stopped { get; set; }
    }
}

namespace DevExpress.XtraEditors
{
    public class BaseProgressBarControl : BaseEdit
    {
        protected BaseProgressBarControl() { SetStyle(ControlStyles.Selectable, false); TabStop = false; }
        protected override Size DefaultSize => new Size(150, 18);
    }

    public class ProgressBarControl : BaseProgressBarControl
    {
        public override string EditorTypeName => "ProgressBarControl";
        public new RepositoryItemProgressBar Properties => (RepositoryItemProgressBar)base.Properties;
        public int Position { get => EditValue is int i ? i : 0; set => EditValue = Math.Max(Properties.Minimum, Math.Min(Properties.Maximum, value)); }
        public void PerformStep() => Position += Properties.Step;
        public void Increment(int value) => Position += value;
    }

    public class MarqueeProgressBarControl : BaseProgressBarControl
    {
        private readonly Timer _timer = new Timer();

        public MarqueeProgressBarControl()
        {
            _timer.Tick += (s, e) => { Offset = (Offset + 4) % Math.Max(1, Width + 40); Invalidate(); };
        }

        public override string EditorTypeName => "MarqueeProgressBarControl";
        public new RepositoryItemMarqueeProgressBar Properties => (RepositoryItemMarqueeProgressBar)base.Properties;
        internal int Offset { get; private set; }

        protected override void OnVisibleChanged(EventArgs e) { base.OnVisibleChanged(e); UpdateTimer(); }
        protected override void OnEnabledChanged(EventArgs e) { base.OnEnabledChanged(e); UpdateTimer(); }
        protected override void OnHandleCreated(EventArgs e) { base.OnHandleCreated(e); UpdateTimer(); }

        private void UpdateTimer()
        {
            _timer.Interval = Math.Max(10, Properties.MarqueeAnimationSpeed);
            _timer.Enabled = Visible && Enabled && IsHandleCreated && !Properties.Stopped;
        }

        protected override void Dispose(bool disposing) { if (disposing) _timer.Dispose(); base.Dispose(disposing); }
    }
}

namespace DevExpress.XtraEditors.ViewInfo
{
    public class ProgressBarBaseViewInfo : BaseEditViewInfo
    {
        public ProgressBarBaseViewInfo(RepositoryItem item) : base(item) { }
        public new RepositoryItemBaseProgressBar Item => (RepositoryItemBaseProgressBar)base.Item;
        protected override BorderPainter GetDefaultSkinBorderPainter(DevExpress.Skins.ISkinProvider provider)
            => new SkinProgressBorderPainter(provider, Item.ProgressKind != ProgressKind.Vertical);
    }

    public class ProgressBarViewInfo : ProgressBarBaseViewInfo
    {
        public ProgressBarViewInfo(RepositoryItem item) : base(item) { }
    }

    public class MarqueeProgressBarViewInfo : ProgressBarBaseViewInfo
    {
        public MarqueeProgressBarViewInfo(RepositoryItem item) : base(item) { }
    }
}

namespace DevExpress.XtraEditors.Drawing
{
    public class ProgressBarPainter : BaseEditPainter
    {
        protected override void DrawContent(ControlGraphicsInfoArgs info)
        {
            base.DrawContent(info);
            var vi = info.ViewInfo;
            var r = vi.ContentRect;
            var color = SystemColors.Highlight;
            if (vi.OwnerControl is ProgressBarControl p)
            {
                var range = Math.Max(1, p.Properties.Maximum - p.Properties.Minimum);
                var w = (int)((long)r.Width * (p.Position - p.Properties.Minimum) / range);
                info.Cache.FillRectangle(color, new Rectangle(r.X, r.Y, w, r.Height));
            }
            else if (vi.OwnerControl is MarqueeProgressBarControl m && m.Enabled)
            {
                var block = new Rectangle(r.X + m.Offset - 40, r.Y, 40, r.Height);
                block.Intersect(r);
                if (!block.IsEmpty) info.Cache.FillRectangle(color, block);
            }
        }
    }
}
