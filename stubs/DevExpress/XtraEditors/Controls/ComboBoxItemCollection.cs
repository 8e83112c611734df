// Stand-in for DevExpress.XtraEditors.Controls.ComboBoxItemCollection: the items of a combo box and their display text.
using System.Collections;
using System.Collections.Generic;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Controls
{
    public class ComboBoxItemCollection : CollectionBase
    {
        public ComboBoxItemCollection(RepositoryItemComboBox properties) { Properties = properties; }

        public RepositoryItemComboBox Properties { get; }

        public object this[int index] { get => List[index]; set => List[index] = value; }
        public int Add(object item) => List.Add(item);
        public void AddRange(object[] items) { foreach (var i in items) List.Add(i); }
        public void AddRange(ICollection items) { foreach (var i in items) List.Add(i); }
        public void Insert(int index, object item) => List.Insert(index, item);
        public void Remove(object item) => List.Remove(item);
        public bool Contains(object item) => List.Contains(item);
        public int IndexOf(object item) => List.IndexOf(item);
        public void BeginUpdate() => Properties?.BeginUpdate();
        public void EndUpdate() => Properties?.EndUpdate();

        public virtual string GetItemDescription(object item) => item?.ToString() ?? string.Empty;

        protected override void OnClearComplete() { base.OnClearComplete(); Properties?.OnPropertiesChanged(); }
        protected override void OnInsertComplete(int index, object value) { base.OnInsertComplete(index, value); Properties?.OnPropertiesChanged(); }
        protected override void OnRemoveComplete(int index, object value) { base.OnRemoveComplete(index, value); Properties?.OnPropertiesChanged(); }
    }
}
