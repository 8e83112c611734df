/*
 * Lets combo box items show a named property as their text. When the owning MyComboBoxEdit has a
 * DisplayMember, each item's description is that property's value, and null or DBNull items keep
 * the base description.
 */
using System;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using SolsaRel.General;

namespace SolsaRel.Skinning.CustomComboBoxEdit
{
    public class MyComboBoxItemCollection : DevExpress.XtraEditors.Controls.ComboBoxItemCollection
    {
        public MyComboBoxItemCollection(RepositoryItemComboBox properties)
            : base(properties)
        {
        }

        public override string GetItemDescription(object item)
        {
            if (item == null || item == DBNull.Value)
            {
                return base.GetItemDescription(item);
            }
            // Any other owner, or an empty DisplayMember, keeps the base description.
            var v = this.Properties.OwnerEdit as MyComboBoxEdit;
            if (v == null || string.IsNullOrEmpty(v.DisplayMember))
            {
                return base.GetItemDescription(item);
            }

            // A property value that is null or DBNull gives an empty string rather than the base
            // text. For example, DisplayMember "Name" on an item whose Name is null gives "".
            var propertyValue = item.GetProperty<object>(v.DisplayMember);
            if (propertyValue != null && propertyValue != DBNull.Value)
            {
                return propertyValue.ToString();
            }

            return string.Empty;
        }
    }
}
