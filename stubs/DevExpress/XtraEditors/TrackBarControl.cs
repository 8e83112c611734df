// Stand-in for DevExpress.XtraEditors track bars and scroll bars: TrackBarControl and ZoomTrackBarControl over a WinForms TrackBar, HScrollBar.
using System;
using System.Windows.Forms;
using DevExpress.LookAndFeel;

namespace DevExpress.XtraEditors
{
    public class TrackBarRepositoryProperties
    {
        public int Minimum { get; set; }
        public int Maximum { get; set; } = 10;
        public int SmallChange { get; set; } = 1;
        public int LargeChange { get; set; } = 5;
        public TickStyle TickStyle { get; set; } = TickStyle.BottomRight;
        public bool ShowValueToolTip { get; set; }
    }

    /// <summary>The track bar's appearance holder; its font becomes the control's font.</summary>
    public class TrackBarViewInfo
    {
        public TrackBarViewInfo(Control owner)
        {
            Appearance.Changed += (s, e) => { if (Appearance.Options.UseFont) owner.Font = Appearance.Font; };
        }

        public DevExpress.Utils.AppearanceObject Appearance { get; } = new DevExpress.Utils.AppearanceObject();
    }

    public class TrackBarControl : TrackBar
    {
        private UserLookAndFeel _lookAndFeel;

        public TrackBarControl() { ViewInfo = new TrackBarViewInfo(this); }

        protected TrackBarViewInfo ViewInfo { get; }

        public event EventHandler EditValueChanged;
        public virtual UserLookAndFeel LookAndFeel => _lookAndFeel ?? (_lookAndFeel = new UserLookAndFeel(this));
        public object EditValue { get => Value; set => Value = Convert.ToInt32(value); }
        protected override void OnValueChanged(EventArgs e) { base.OnValueChanged(e); EditValueChanged?.Invoke(this, e); }
    }

    public class ZoomTrackBarControl : TrackBarControl { }

    public class HScrollBar : System.Windows.Forms.HScrollBar
    {
        private UserLookAndFeel _lookAndFeel;
        public virtual UserLookAndFeel LookAndFeel => _lookAndFeel ?? (_lookAndFeel = new UserLookAndFeel(this));
    }

    public class VScrollBar : System.Windows.Forms.VScrollBar
    {
        private UserLookAndFeel _lookAndFeel;
        public virtual UserLookAndFeel LookAndFeel => _lookAndFeel ?? (_lookAndFeel = new UserLookAndFeel(this));
    }
}
