// The serialization context of DXFilterSerializer: only the view's filter properties are written.
using System.ComponentModel;
using DevExpress.Utils.Serializing.Helpers;

namespace NorvoFen.RuntimeGui.ExtendedGrid
{
    public class FilterSerializationContext : SerializationContext
    {
        public new static FilterSerializationContext Default { get; } = new FilterSerializationContext();

        public override bool ShouldSerializeProperty(object obj, PropertyDescriptor property)
        {
            return property.Name.Contains("Filter") && base.ShouldSerializeProperty(obj, property);
        }
    }
}
