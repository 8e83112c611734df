// Stand-in for DevExpress.XtraEditors.CheckEdit and RepositoryItemCheckEdit: a check box editor drawn by a check painter.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraEditors
{
    public class CheckEdit : BaseEdit
    {
        public CheckEdit() { EditValue = false; SetStyle(ControlStyles.Selectable, true); }

        public event EventHandler CheckedChanged;
        public event EventHandler CheckStateChanged;

        public override string EditorTypeName => "CheckEdit";
        protected override Size DefaultSize => new Size(75, 19);
        public new RepositoryItemCheckEdit Properties => (RepositoryItemCheckEdit)base.Properties;
        public bool Checked { get => EditValue is bool b && b; set => EditValue = value; }
        public CheckState CheckState { get => EditValue == null ? CheckState.Indeterminate : Checked ? CheckState.Checked : CheckState.Unchecked; set => EditValue = value == CheckState.Indeterminate ? null : value == CheckState.Checked; }
        public override string Text { get => Properties.Caption; set => Properties.Caption = value; }

        protected override void OnEditValueChanged()
        {
            base.OnEditValueChanged();
            CheckedChanged?.Invoke(this, EventArgs.Empty);
            CheckStateChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnClick(EventArgs e) { if (!Properties.ReadOnly) Checked = !Checked; base.OnClick(e); }
        protected override void OnKeyUp(KeyEventArgs e) { base.OnKeyUp(e); if (e.KeyCode == Keys.Space && !Properties.ReadOnly) Checked = !Checked; }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItemCheckEdit : RepositoryItem
    {
        private string _caption = string.Empty;
        public override string EditorTypeName => "CheckEdit";
        public string Caption { get => _caption; set { _caption = value; OnPropertiesChanged(); } }
        public bool AllowGrayed { get; set; }
        public override DevExpress.XtraEditors.Controls.BorderStyles BorderStyle { get => DevExpress.XtraEditors.Controls.BorderStyles.NoBorder; set { } }
    }
}

namespace DevExpress.XtraEditors.ViewInfo
{
    public class CheckEditViewInfo : BaseEditViewInfo
    {
        private BaseCheckObjectPainter _checkPainter;
        private BaseCheckObjectInfoArgs _checkArgs;

        public CheckEditViewInfo(RepositoryItem item) : base(item) { }

        public BaseCheckObjectPainter CheckPainter => _checkPainter ?? (_checkPainter = CreateCheckPainter());
        public BaseCheckObjectInfoArgs CheckInfo => _checkArgs ?? (_checkArgs = CreateCheckArgs());

        protected virtual BaseCheckObjectPainter CreateCheckPainter() => new SkinCheckObjectPainter(Provider);
        protected virtual BaseCheckObjectInfoArgs CreateCheckArgs() => new BaseCheckObjectInfoArgs(PaintAppearance);

        public override void CalcViewInfo(Rectangle bounds)
        {
            base.CalcViewInfo(bounds);
            var edit = OwnerEdit as CheckEdit;
            var args = CheckInfo;
            args.Bounds = ContentRect;
            args.State = State;
            args.Caption = edit?.Text;
            args.CheckState = edit?.CheckState ?? CheckState.Unchecked;
            args.Appearance = PaintAppearance;
        }
    }
}

namespace DevExpress.XtraEditors.Drawing
{
    public class CheckEditPainter : BaseEditPainter
    {
        protected override void DrawContent(ControlGraphicsInfoArgs info)
        {
            var vi = (CheckEditViewInfo)info.ViewInfo;
            var app = vi.PaintAppearance;
            if (!app.BackColor.IsEmpty && app.BackColor.A == 255) info.Cache.FillRectangle(app.BackColor, vi.ClientRect);
            vi.CheckInfo.Cache = info.Cache;
            vi.CheckPainter.DrawObject(vi.CheckInfo);
        }
    }
}
