// Stand-in for DevExpress.XtraBars.Alerter: AlertControl shows an AlertForm (a small top-most WinForms form) with an image, caption and text for a while.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Text;

namespace DevExpress.XtraBars.Alerter
{
    public enum AlertFormControlBoxPosition { Top, Right }

    public interface IAlertControl
    {
        bool AutoHeight { get; }
        bool AllowHtmlText { get; }
        bool AllowHotTrack { get; }
        AppearanceObject AppearanceCaption { get; }
        AppearanceObject AppearanceText { get; }
        AppearanceObject AppearanceHotTrackedText { get; }
        void RaiseAlertClick(AlertForm form);
        void RaiseFormClosed(AlertForm form);
    }

    public class AlertInfo
    {
        public AlertInfo(string caption, string text) : this(caption, text, null, null, null) { }
        public AlertInfo(string caption, string text, string hotTrackedText) : this(caption, text, hotTrackedText, null, null) { }
        public AlertInfo(string caption, string text, Image image) : this(caption, text, null, image, null) { }
        public AlertInfo(string caption, string text, string hotTrackedText, Image image) : this(caption, text, hotTrackedText, image, null) { }
        public AlertInfo(string caption, string text, string hotTrackedText, Image image, object tag)
        {
            Caption = caption; Text = text; HotTrackedText = hotTrackedText; Image = image; Tag = tag;
        }

        public string Caption { get; set; }
        public string Text { get; set; }
        public string HotTrackedText { get; set; }
        public Image Image { get; set; }
        public object Tag { get; set; }

        private string GetCaption() => Caption ?? string.Empty;
    }

    public class AlertClickEventArgs : EventArgs
    {
        public AlertClickEventArgs(AlertInfo info, AlertForm form) { Info = info; AlertForm = form; }
        public AlertInfo Info { get; }
        public AlertForm AlertForm { get; }
    }

    public delegate void AlertClickEventHandler(object sender, AlertClickEventArgs e);

    public class AlertButton
    {
        public Rectangle Bounds { get; set; }
        public bool Predefined { get; set; }
    }

    public class AlertButtonCollection : List<AlertButton>
    {
        private AlertButton GetFirstPredefinedButton() => Find(b => b.Predefined);
    }

    public class AlertControl : Component, IAlertControl
    {
        public AlertControl() { }
        public AlertControl(IContainer container) : this() { container?.Add(this); }

        public event AlertClickEventHandler AlertClick;
        public event EventHandler FormClosed;

        public bool AutoHeight { get; set; }
        public bool AllowHtmlText { get; set; }
        public bool AllowHotTrack { get; set; } = true;
        public int AutoFormDelay { get; set; } = 7000;
        public AppearanceObject AppearanceCaption { get; } = new AppearanceObject();
        public AppearanceObject AppearanceText { get; } = new AppearanceObject();
        public AppearanceObject AppearanceHotTrackedText { get; } = new AppearanceObject();
        public List<AlertForm> AlertFormList { get; } = new List<AlertForm>();

        protected virtual AlertForm CreateAlertForm(Point location, AlertControl control, AlertInfo info) => new AlertForm(location, control, info);

        public void Show(Form owner, string caption, string text) => Show(owner, new AlertInfo(caption, text));
        public void Show(Form owner, string caption, string text, Image image) => Show(owner, new AlertInfo(caption, text, image));
        public void Show(Form owner, string caption, string text, string hotTrackedText) => Show(owner, new AlertInfo(caption, text, hotTrackedText));

        public void Show(Form owner, AlertInfo info)
        {
            var area = owner != null ? Screen.FromControl(owner).WorkingArea : Screen.PrimaryScreen.WorkingArea;
            var form = CreateAlertForm(new Point(area.Right - AlertFormCore.DefaultWidth - 8, area.Bottom - 8), this, info);
            AlertFormList.Add(form);
            form.FormClosed += (s, e) => AlertFormList.Remove(form);
            form.ShowAlert(owner, AutoFormDelay);
        }

        void IAlertControl.RaiseAlertClick(AlertForm form) => AlertClick?.Invoke(this, new AlertClickEventArgs(form.Info, form));
        void IAlertControl.RaiseFormClosed(AlertForm form) => FormClosed?.Invoke(this, EventArgs.Empty);
    }

    public class AlertFormCore : Form
    {
        internal const int DefaultWidth = 320;

        public AlertFormCore()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            TopMost = true;
            StartPosition = FormStartPosition.Manual;
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
        }

        public AlertInfo Info { get; protected set; }
        public bool AllowHtmlText { get; protected set; }
        public AlertButtonCollection Buttons { get; } = new AlertButtonCollection();
        public AlertFormControlBoxPosition ControlBoxPosition { get; set; } = AlertFormControlBoxPosition.Top;
        internal IAlertControl AlertControlCore { get; set; }
    }

    public class AlertForm : AlertFormCore
    {
        private readonly IAlertControl control;
        private readonly Timer _timer = new Timer();
        private AlertViewInfo _viewInfo;

        public AlertForm(Point location, IAlertControl control, AlertInfo info)
        {
            this.control = control;
            AlertControlCore = control;
            Info = info;
            AllowHtmlText = control?.AllowHtmlText ?? false;
            Size = new Size(DefaultWidth, 100);
            Location = new Point(location.X, location.Y - Height);
            _timer.Tick += (s, e) => Close();
        }

        public AlertViewInfo ViewInfo => _viewInfo ?? (_viewInfo = CreateViewInfo());
        protected virtual AlertViewInfo CreateViewInfo() => control != null && control.AutoHeight ? new AlertAutoHeightViewInfo(this) : new AlertViewInfo(this);

        internal void ShowAlert(Form owner, int delay)
        {
            var bottom = Bottom;
            ViewInfo.Calculate();
            var h = ViewInfo.RealFormHeight;
            if (h > 0) Bounds = new Rectangle(Left, bottom - h, Width, h);
            _timer.Interval = Math.Max(1, delay);
            _timer.Start();
            if (owner != null) Show(owner); else Show();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            ViewInfo.Calculate();
            using (var cache = new GraphicsCache(e)) ViewInfo.Draw(cache);
        }

        protected override void OnClick(EventArgs e) { base.OnClick(e); control?.RaiseAlertClick(this); }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            _timer.Stop();
            control?.RaiseFormClosed(this);
            base.OnFormClosed(e);
        }

        protected override void Dispose(bool disposing) { if (disposing) _timer.Dispose(); base.Dispose(disposing); }
    }

    /// <summary>The layout of an alert: image left, caption and text right of it (private fields "imageRectangle", "captionRectangle", "topElementOffset", "appearanceCaption").</summary>
    public class AlertViewInfo
    {
        private Rectangle imageRectangle;
        private Rectangle captionRectangle;
        private Rectangle textRectangle;
        private Point topElementOffset = Point.Empty;
        private readonly AppearanceObject appearanceCaption;
        private readonly AppearanceObject appearanceText;
        protected int topElementHeight;
        protected Point buttonsOffset = new Point(4, 4);

        public AlertViewInfo(AlertFormCore form)
        {
            Owner = form;
            var ctl = form.AlertControlCore;
            appearanceCaption = ctl?.AppearanceCaption ?? new AppearanceObject();
            appearanceText = ctl?.AppearanceText ?? new AppearanceObject();
        }

        public AlertFormCore Owner { get; }
        public AlertInfo Info => Owner.Info;
        public Rectangle ImageRectangle => imageRectangle;
        public Rectangle CaptionRectangle => captionRectangle;
        public Rectangle TextRectangle => textRectangle;
        public StringInfo CaptionInfo { get; set; }
        public virtual int RealFormHeight => Math.Max(captionRectangle.Bottom, Math.Max(textRectangle.Bottom, imageRectangle.Bottom)) + 12;

        public virtual void Calculate()
        {
            CalculateSkinElementsInfo();
            CalculateTopElementRectangle();
            CalculateImageRectangle();
            CalculateCaptionRectangle();
            CalculateTextRectangle();
            CalculateButtons();
        }

        protected void CalculateSkinElementsInfo() { }
        protected void CalculateTopElementRectangle() { topElementHeight = 0; }
        protected void CalculateImageRectangle() { imageRectangle = CalculateImageRectangleCore(); }
        protected void CalculateButtons() { }
        protected void PatchFormHeight() { }

        protected virtual Rectangle CalculateImageRectangleCore()
        {
            var img = Info?.Image;
            var c = Owner.ClientRectangle;
            return img == null ? Rectangle.Empty : new Rectangle(c.X + 12, c.Y + 12, img.Width, img.Height);
        }

        private int TextLeft => (imageRectangle.IsEmpty ? Owner.ClientRectangle.X : imageRectangle.Right) + 8;
        private int TextWidth => Math.Max(10, Owner.ClientRectangle.Right - 8 - TextLeft);

        private void CalculateCaptionRectangle()
        {
            using (var g = Owner.CreateGraphics())
            {
                var h = string.IsNullOrEmpty(Info?.Caption) ? 0 : (int)Math.Ceiling(appearanceCaption.CalcTextSize(g, Info.Caption, TextWidth).Height);
                captionRectangle = CalcTextRectangle(TextLeft, Owner.ClientRectangle.Y + 12 + topElementHeight, TextWidth, h);
            }
        }

        protected void CalculateTextRectangle()
        {
            using (var g = Owner.CreateGraphics())
            {
                var h = string.IsNullOrEmpty(Info?.Text) ? 0 : (int)Math.Ceiling(appearanceText.CalcTextSize(g, Info.Text, TextWidth).Height);
                textRectangle = CalcTextRectangle(TextLeft, captionRectangle.Bottom + 4, TextWidth, h);
            }
        }

        protected virtual Rectangle CalcTextRectangle(int x, int y, int width, int height) => new Rectangle(x, y, width, height);
        protected virtual Rectangle CalcHtmlTextSize(Graphics g) => new Rectangle(Point.Empty, Size.Ceiling(appearanceText.CalcTextSize(g, Info?.Text, TextWidth)));
        private int GetButtonsBarHeight() => 0;

        public virtual void Draw(GraphicsCache cache)
        {
            cache.FillRectangle(SystemColors.Info, Owner.ClientRectangle);
            var r = Owner.ClientRectangle;
            cache.Graphics.DrawRectangle(cache.GetPen(SystemColors.ControlDark), r.X, r.Y, r.Width - 1, r.Height - 1);
            if (Info?.Image != null) cache.Graphics.DrawImage(Info.Image, imageRectangle);
            if (!string.IsNullOrEmpty(Info?.Caption)) appearanceCaption.DrawString(cache, Info.Caption, captionRectangle);
            if (!string.IsNullOrEmpty(Info?.Text)) appearanceText.DrawString(cache, Info.Text, textRectangle);
        }
    }

    public class AlertAutoHeightViewInfo : AlertViewInfo
    {
        public AlertAutoHeightViewInfo(AlertFormCore form) : base(form) { }
    }
}
