// Stand-in for DevExpress.XtraEditors.PanelControl and GroupControl: WinForms panels painted by a group object painter.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
    public class PanelControl : Panel, IPanelControlOwner, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
        private UserLookAndFeel _lookAndFeel;
        private GroupObjectInfoArgs _viewInfo;
        private ObjectPainter _painter;
        private BorderStyles _borderStyle;

        public PanelControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
        }

        public virtual UserLookAndFeel LookAndFeel => _lookAndFeel ?? (_lookAndFeel = new UserLookAndFeel(this));
        public AppearanceObject Appearance => ViewInfo.BackAppearance;
        public new virtual BorderStyles BorderStyle { get => _borderStyle; set { _borderStyle = value; Invalidate(); } }
        public ImeMode ContentImageAlignment { get; set; }
        public Image ContentImage { get; set; }

        protected GroupObjectInfoArgs ViewInfo => _viewInfo ?? (_viewInfo = CreateViewInfo());
        protected ObjectPainter Painter => _painter ?? (_painter = CreatePainter());

        protected virtual GroupObjectInfoArgs CreateViewInfo() => new GroupObjectInfoArgs { ShowCaption = false };
        protected virtual ObjectPainter CreatePainter() => new GroupObjectPainter(this);

        protected virtual GroupObjectInfoArgs SetupDrawArgs()
        {
            var vi = ViewInfo;
            vi.Bounds = ClientRectangle;
            vi.Caption = Text;
            vi.State = Enabled ? ObjectState.Normal : ObjectState.Disabled;
            return vi;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            using (var cache = new GraphicsCache(e))
            {
                var args = SetupDrawArgs();
                args.Cache = cache;
                Painter.GetObjectClientRectangle(args);
                Painter.DrawObject(args);
                if (BorderStyle != BorderStyles.NoBorder && BorderStyle != BorderStyles.Default)
                    new BorderPainter().DrawObject(new BorderObjectInfoArgs(cache, ClientRectangle, args.State) { BackAppearance = Appearance });
                args.Cache = null;
            }
            base.OnPaint(e);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            var back = Appearance.Options.UseBackColor && !Appearance.BackColor.IsEmpty ? Appearance.BackColor : BackColor;
            if (back.A == 255) { using (var b = new SolidBrush(back)) e.Graphics.FillRectangle(b, ClientRectangle); }
            else base.OnPaintBackground(e);
        }

        public override Rectangle DisplayRectangle
        {
            get
            {
                var args = SetupDrawArgs();
                var r = Painter.GetObjectClientRectangle(args);
                var p = Padding;
                return new Rectangle(r.X + p.Left, r.Y + p.Top, Math.Max(0, r.Width - p.Horizontal), Math.Max(0, r.Height - p.Vertical));
            }
        }

        Color IPanelControlOwner.GetForeColor() => Appearance.Options.UseForeColor ? Appearance.ForeColor : ForeColor;
        ObjectPainter IPanelControlOwner.CreateBorderPainter() => new BorderPainter();
        void IPanelControlOwner.OnCustomDrawCaption(GroupCaptionCustomDrawEventArgs e) => RaiseCustomDrawCaption(e);
        protected virtual void RaiseCustomDrawCaption(GroupCaptionCustomDrawEventArgs e) { }
    }

    public class GroupControl : PanelControl
    {
        public event EventHandler<GroupCaptionCustomDrawEventArgs> CustomDrawCaption;

        public virtual AppearanceObject AppearanceCaption => ViewInfo.AppearanceCaption;
        public bool ShowCaption { get => ViewInfo.ShowCaption; set { ViewInfo.ShowCaption = value; PerformLayout(); Invalidate(); } }
        public Locations CaptionLocation { get; set; }

        protected override GroupObjectInfoArgs CreateViewInfo() => new GroupObjectInfoArgs { ShowCaption = true };
        protected override void RaiseCustomDrawCaption(GroupCaptionCustomDrawEventArgs e) => CustomDrawCaption?.Invoke(this, e);
        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); Invalidate(); }
    }

    public class XtraForm : Form
    {
        private UserLookAndFeel _lookAndFeel;

        public XtraForm()
        {
            Appearance.Changed += (s, e) => { if (Appearance.Options.UseFont) Font = Appearance.Font; if (Appearance.Options.UseForeColor) ForeColor = Appearance.ForeColor; };
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public virtual UserLookAndFeel LookAndFeel => _lookAndFeel ?? (_lookAndFeel = new UserLookAndFeel(this));
        public DefaultBoolean AllowFormSkin { get; set; }
        public FormBorderEffect FormBorderEffect { get; set; }

        /// <summary>Whether the caption shows its close button; a plain form shows its control box or none.</summary>
        public bool CloseBox { get => ControlBox; set => ControlBox = value; }
    }

    public enum FormBorderEffect { Default, None, Shadow, Glow }

    public class XtraUserControl : UserControl
    {
        private UserLookAndFeel _lookAndFeel;

        public XtraUserControl()
        {
            Appearance.Changed += (s, e) => { if (Appearance.Options.UseFont) Font = Appearance.Font; if (Appearance.Options.UseBackColor) BackColor = Appearance.BackColor; };
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public virtual UserLookAndFeel LookAndFeel => _lookAndFeel ?? (_lookAndFeel = new UserLookAndFeel(this));
    }

    public class XtraScrollableControl : Panel
    {
        private UserLookAndFeel _lookAndFeel;

        public XtraScrollableControl()
        {
            AutoScroll = true;
            Appearance.Changed += (s, e) => { if (Appearance.Options.UseFont) Font = Appearance.Font; if (Appearance.Options.UseBackColor) BackColor = Appearance.BackColor; };
        }

        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public virtual UserLookAndFeel LookAndFeel => _lookAndFeel ?? (_lookAndFeel = new UserLookAndFeel(this));
        public bool FireScrollEventOnMouseWheel { get; set; }
    }
}
