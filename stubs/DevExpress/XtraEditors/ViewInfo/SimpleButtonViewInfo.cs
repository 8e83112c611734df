// Stand-in for DevExpress.XtraEditors.ViewInfo button view infos (SimpleButton, CheckButton, DropDownButton): state, button args and painter.
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Skins;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;

namespace DevExpress.XtraEditors.ViewInfo
{
    public class SimpleButtonViewInfo : BaseStyleControlViewInfo
    {
        private EditorButtonPainter _buttonPainter;

        public SimpleButtonViewInfo(SimpleButton owner) : base(owner)
        {
            ButtonInfo = new EditorButtonObjectInfoArgs(new EditorButton(ButtonPredefines.Glyph), owner.Appearance);
        }

        public new SimpleButton OwnerControl => (SimpleButton)base.OwnerControl;
        public EditorButtonObjectInfoArgs ButtonInfo { get; }
        public EditorButtonPainter ButtonPainter => _buttonPainter ?? (_buttonPainter = GetButtonPainter());
        public Rectangle ImageBounds { get; protected set; }
        public virtual bool AllowAnimation => false;

        private static Utils.AppearanceObject MergeDisabled(SimpleButton owner)
        {
            var a = new Utils.AppearanceObject(owner.Appearance);
            a.ForeColor = owner.AppearanceDisabled.ForeColor;
            return a;
        }

        protected virtual SkinElement GetSkinElement(string commonElement) => CommonSkins.GetSkin(Provider)[commonElement];
        protected virtual EditorButtonPainter CreateButtonPainter() => new SkinEditorButtonPainter(Provider);
        protected virtual EditorButtonPainter GetButtonPainter() => CreateButtonPainter();
        protected virtual Rectangle CalculateImageRectangleCore() => Rectangle.Empty;
        protected override void UpdatePainters() { base.UpdatePainters(); _buttonPainter = null; }

        public override ObjectState CalcBorderState()
        {
            var s = base.CalcBorderState();
            if (s != ObjectState.Disabled && OwnerControl.Capture && Control.MouseButtons == MouseButtons.Left) s |= ObjectState.Pressed;
            return s;
        }

        public override void CalcViewInfo(Rectangle bounds)
        {
            Bounds = bounds;
            ClientRect = bounds;
            ContentRect = Rectangle.Inflate(bounds, -3, -3);
            var owner = OwnerControl;
            ButtonInfo.Button.Caption = owner.Text;
            ButtonInfo.Button.Image = owner.Image ?? (owner.ImageList != null && owner.ImageIndex >= 0 && owner.ImageIndex < owner.ImageList.Images.Count ? owner.ImageList.Images[owner.ImageIndex] : null);
            ButtonInfo.Bounds = bounds;
            ButtonInfo.State = State;
            ButtonInfo.BackAppearance = !owner.Enabled && owner.AppearanceDisabled.Options.UseForeColor ? MergeDisabled(owner) : owner.Appearance;
            ButtonInfo.Focused = owner.Focused;
            ButtonInfo.DrawFocusRectangle = owner.ShowFocusRectangle != Utils.DefaultBoolean.False;
            ImageBounds = CalculateImageRectangleCore();
        }
    }

    public class CheckButtonViewInfo : SimpleButtonViewInfo
    {
        public CheckButtonViewInfo(CheckButton owner) : base(owner) { }
        public override ObjectState CalcBorderState()
        {
            var s = base.CalcBorderState();
            return ((CheckButton)OwnerControl).Checked && s != ObjectState.Disabled ? s | ObjectState.Pressed : s;
        }
    }

    public class DropDownButtonViewInfo : SimpleButtonViewInfo
    {
        public const int ArrowWidth = 16;

        public DropDownButtonViewInfo(DropDownButton owner) : base(owner) { }

        public new DropDownButton OwnerControl => (DropDownButton)base.OwnerControl;
        public Rectangle DropDownArrowBounds { get; private set; }

        protected override EditorButtonPainter CreateButtonPainter() => new SkinDropDownButtonPainter(Provider);

        public override void CalcViewInfo(Rectangle bounds)
        {
            base.CalcViewInfo(bounds);
            ButtonInfo.DrawDropDownArrow = OwnerControl.ShowArrowButton;
            DropDownArrowBounds = OwnerControl.ShowArrowButton
                ? new Rectangle(bounds.Right - ArrowWidth, bounds.Y, ArrowWidth, bounds.Height) : Rectangle.Empty;
        }
    }
}
