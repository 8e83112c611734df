// Stand-in for DevExpress.Utils.ToolTipController: shows plain hints through a WinForms ToolTip.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.ToolTip.ViewInfo;
using DevExpress.Utils.ViewInfo;

namespace DevExpress.Utils
{
    public enum ToolTipType { Default, Standard, SuperTip, Flyout }

    public class SuperToolTip
    {
        public string Text { get; set; }
    }

    public class ToolTipController : Component
    {
        private readonly System.Windows.Forms.ToolTip _tip = new System.Windows.Forms.ToolTip();
        private IWin32Window _shownOn;

        public ToolTipController() { }
        public ToolTipController(IContainer container) : this() { container?.Add(this); }

        public static ToolTipController DefaultController { get; } = new ToolTipController();
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public int InitialDelay { get => _tip.InitialDelay; set => _tip.InitialDelay = value; }
        public int AutoPopDelay { get => _tip.AutoPopDelay; set => _tip.AutoPopDelay = value; }
        public int ReshowDelay { get => _tip.ReshowDelay; set => _tip.ReshowDelay = value; }
        public bool Rounded { get; set; }
        public bool ShowBeak { get; set; }
        public bool AllowHtmlText { get; set; }
        public ToolTipType ToolTipType { get; set; }
        public ToolTipType CurrentToolTipType { get; protected set; } = ToolTipType.Standard;
        public SuperToolTip SuperTooltip { get; protected set; }
        public bool Active { get => _tip.Active; set => _tip.Active = value; }
        public event ToolTipControllerBeforeShowEventHandler BeforeShow;

        protected virtual bool RaiseBeforeShow(string text, string title)
        {
            var e = new ToolTipControllerShowEventArgs { ToolTip = text, Title = title };
            BeforeShow?.Invoke(this, e);
            return e.Show;
        }

        protected virtual ToolTipViewInfoBase CreateViewInfo() => new ToolTipViewInfo();

        public void ShowHint(string text, Point screenPoint)
        {
            var form = Form.ActiveForm;
            if (form == null || string.IsNullOrEmpty(text) || !RaiseBeforeShow(text, null)) return;
            _shownOn = form;
            _tip.Show(text, form, form.PointToClient(screenPoint));
        }

        public void ShowHint(string text) => ShowHint(text, Control.MousePosition);
        public void ShowHint(string text, string title) => ShowHint(text, Control.MousePosition);

        public void SetToolTip(Control control, string text) => _tip.SetToolTip(control, text);

        public void HideHint()
        {
            if (_shownOn != null) _tip.Hide(_shownOn);
            _shownOn = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _tip.Dispose();
            base.Dispose(disposing);
        }
    }

    public class ToolTipControllerShowEventArgs : System.EventArgs
    {
        public string ToolTip { get; set; }
        public string Title { get; set; }
        public bool Show { get; set; } = true;
    }

    public delegate void ToolTipControllerBeforeShowEventHandler(object sender, ToolTipControllerShowEventArgs e);

    public interface IAppearanceOwner
    {
        bool IsLoading { get; }
    }
}
