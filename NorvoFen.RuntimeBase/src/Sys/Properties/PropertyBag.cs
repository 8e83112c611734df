// The property bag of the PropertySpec pair (a property grid shows its specs as properties; values come from OnGetValue/OnSetValue), written from its callers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace NorvoFen.RuntimeBase.Sys.Properties
{
    public class PropertyBag : ICustomTypeDescriptor
    {
        public List<PropertySpec> Properties { get; } = new List<PropertySpec>();

        public event PropertySpecEventHandler? GetValue;

        public event PropertySpecEventHandler? SetValue;

        protected virtual void OnGetValue(PropertySpecEventArgs e) => GetValue?.Invoke(this, e);

        protected virtual void OnSetValue(PropertySpecEventArgs e) => SetValue?.Invoke(this, e);

        AttributeCollection ICustomTypeDescriptor.GetAttributes() => TypeDescriptor.GetAttributes(this, true);
        string? ICustomTypeDescriptor.GetClassName() => TypeDescriptor.GetClassName(this, true);
        string? ICustomTypeDescriptor.GetComponentName() => TypeDescriptor.GetComponentName(this, true);
        TypeConverter ICustomTypeDescriptor.GetConverter() => TypeDescriptor.GetConverter(this, true);
        EventDescriptor? ICustomTypeDescriptor.GetDefaultEvent() => TypeDescriptor.GetDefaultEvent(this, true);
        PropertyDescriptor? ICustomTypeDescriptor.GetDefaultProperty() => null;
        object? ICustomTypeDescriptor.GetEditor(Type editorBaseType) => TypeDescriptor.GetEditor(this, editorBaseType, true);
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents() => TypeDescriptor.GetEvents(this, true);
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[]? attributes) => TypeDescriptor.GetEvents(this, attributes, true);
        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor? pd) => this;
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties() => ((ICustomTypeDescriptor)this).GetProperties(new Attribute[0]);

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[]? attributes) =>
            new PropertyDescriptorCollection(Properties.Select(spec => (PropertyDescriptor)new PropertySpecDescriptor(this, spec)).ToArray());

        private sealed class PropertySpecDescriptor : PropertyDescriptor
        {
            private readonly PropertyBag _bag;
            private readonly PropertySpec _spec;

            public PropertySpecDescriptor(PropertyBag bag, PropertySpec spec)
                : base(spec.Name, spec.Attributes)
            {
                _bag = bag;
                _spec = spec;
            }

            public override Type ComponentType => _bag.GetType();
            public override bool IsReadOnly => Attributes.Contains(ReadOnlyAttribute.Yes);
            public override Type PropertyType => Type.GetType(_spec.TypeName) ?? typeof(string);
            public override string Category => _spec.Category ?? base.Category;
            public override string Description => _spec.Description ?? base.Description;

            public override object? GetEditor(Type editorBaseType) =>
                _spec.EditorTypeName == null ? base.GetEditor(editorBaseType) : Activator.CreateInstance(Type.GetType(_spec.EditorTypeName, true)!);

            public override TypeConverter Converter =>
                _spec.ConverterTypeName == null ? base.Converter : (TypeConverter)Activator.CreateInstance(Type.GetType(_spec.ConverterTypeName, true)!)!;

            public override bool CanResetValue(object component) => _spec.DefaultValue != null && !Equals(GetValue(component), _spec.DefaultValue);
            public override void ResetValue(object component) => SetValue(component, _spec.DefaultValue);
            public override bool ShouldSerializeValue(object component) => CanResetValue(component);

            public override object? GetValue(object? component)
            {
                var e = new PropertySpecEventArgs(_spec, null);
                _bag.OnGetValue(e);
                return e.Value;
            }

            public override void SetValue(object? component, object? value) => _bag.OnSetValue(new PropertySpecEventArgs(_spec, value));
        }
    }
}
