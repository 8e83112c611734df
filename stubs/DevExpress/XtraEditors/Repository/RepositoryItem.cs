// Stand-in for DevExpress.XtraEditors.Repository.RepositoryItem: an editor's settings; creates its view info and painter from the registry.
using System;
using System.ComponentModel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem : Component, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
        private int _lockUpdate;
        private BorderStyles _borderStyle;
        private bool _readOnly;
        private bool _autoHeight = true;

        public RepositoryItem()
        {
            Appearance.Changed += (s, e) => OnPropertiesChanged();
        }

        public event EventHandler PropertiesChanged;
        public event EventHandler EditValueChanged;

        public virtual string EditorTypeName => string.Empty;
        public BaseEdit OwnerEdit { get; protected internal set; }
        public string Name { get; set; }
        public object Tag { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public AppearanceObject AppearanceDisabled { get; } = new AppearanceObject();
        public AppearanceObject AppearanceFocused { get; } = new AppearanceObject();
        public AppearanceObject AppearanceReadOnly { get; } = new AppearanceObject();
        public virtual BorderStyles BorderStyle { get => _borderStyle; set { _borderStyle = value; OnPropertiesChanged(); } }
        public bool ReadOnly { get => _readOnly; set { _readOnly = value; OnPropertiesChanged(); } }
        public virtual bool AutoHeight { get => _autoHeight; set { _autoHeight = value; OnPropertiesChanged(); } }
        public bool AllowFocused { get; set; } = true;
        public bool IsLockUpdate => _lockUpdate > 0;

        protected EditorClassInfo EditorClassInfo => EditorRegistrationInfo.Default.Editors[EditorTypeName];

        public virtual BaseEditViewInfo CreateViewInfo()
        {
            var type = EditorClassInfo?.ViewInfoType ?? typeof(BaseEditViewInfo);
            return (BaseEditViewInfo)Activator.CreateInstance(type, this);
        }

        public virtual BaseEditPainter CreatePainter() => EditorClassInfo?.Painter ?? new BaseEditPainter();

        public void BeginUpdate() => _lockUpdate++;
        public void EndUpdate() { if (--_lockUpdate == 0) OnPropertiesChanged(); }

        protected internal virtual void OnPropertiesChanged()
        {
            if (_lockUpdate == 0) PropertiesChanged?.Invoke(this, EventArgs.Empty);
        }

        protected internal virtual void RaiseEditValueChanged(EventArgs e) => EditValueChanged?.Invoke(OwnerEdit, e);

        public virtual string GetDisplayText(object editValue) => editValue?.ToString() ?? string.Empty;
    }
}
