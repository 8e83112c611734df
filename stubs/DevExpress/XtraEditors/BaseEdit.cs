// Stand-in for DevExpress.XtraEditors.BaseEdit: an editor with a repository item (Properties), an edit value and a view info (private field "_viewInfo").
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
    public class BaseEdit : BaseControl
    {
        private readonly RepositoryItem fProperties;
        private BaseEditViewInfo _viewInfo;
        private BaseEditPainter _painter;
        private object _editValue;

        public BaseEdit()
        {
            fProperties = CreateRepositoryItem();
            fProperties.OwnerEdit = this;
            fProperties.PropertiesChanged += OnProperties_PropertiesChanged;
        }

        public event EventHandler EditValueChanged;
        public event ChangingEventHandler EditValueChanging;

        public virtual string EditorTypeName => "BaseEdit";

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public RepositoryItem Properties => fProperties;

        public virtual object EditValue
        {
            get => _editValue;
            set
            {
                if (Equals(_editValue, value)) return;
                var changing = new ChangingEventArgs(_editValue, value);
                EditValueChanging?.Invoke(this, changing);
                if (changing.Cancel) return;
                _editValue = changing.NewValue;
                OnEditValueChanged();
            }
        }

        public virtual bool IsModified { get; set; }
        public bool ReadOnly { get => Properties.ReadOnly; set => Properties.ReadOnly = value; }
        public virtual Controls.BorderStyles BorderStyle { get => Properties.BorderStyle; set => Properties.BorderStyle = value; }
        public virtual bool EditorContainsFocus => ContainsFocus;
        public bool UseOptimizedRendering { get; set; }

        protected new BaseEditViewInfo ViewInfo => _viewInfo ?? (_viewInfo = Properties.CreateViewInfo());
        protected override BaseControlViewInfo GetBaseViewInfo() => ViewInfo;
        protected internal override BaseControlPainter Painter => _painter ?? (_painter = Properties.CreatePainter());

        protected virtual RepositoryItem CreateRepositoryItem()
            => EditorRegistrationInfo.Default.CreateRepositoryItem(EditorTypeName) ?? new RepositoryItem();

        protected virtual void OnEditValueChanged()
        {
            IsModified = true;
            Properties.RaiseEditValueChanged(EventArgs.Empty);
            EditValueChanged?.Invoke(this, EventArgs.Empty);
            LayoutChanged();
        }

        protected virtual void OnProperties_PropertiesChanged(object sender, EventArgs e) => OnPropertiesChanged();
        protected virtual void OnPropertiesChanged() => LayoutChanged();

        public virtual void Reset() => EditValue = null;
        public virtual bool DoValidate() => true;

        protected override void OnMouseEnter(EventArgs e) { base.OnMouseEnter(e); Invalidate(); }
        protected override void OnMouseLeave(EventArgs e) { base.OnMouseLeave(e); Invalidate(); }
        protected override void OnEnabledChanged(EventArgs e) { base.OnEnabledChanged(e); Invalidate(); }
        protected override void OnEnter(EventArgs e) { base.OnEnter(e); Invalidate(); }
        protected override void OnLeave(EventArgs e) { base.OnLeave(e); Invalidate(); }
    }
}
