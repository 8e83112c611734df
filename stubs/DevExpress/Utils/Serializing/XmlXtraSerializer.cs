// Stand-in for DevExpress.Utils.Serializing: an XML layout serializer of an object's public read/write properties, with its helper classes.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml.Linq;
using DevExpress.Utils.Serializing.Helpers;

namespace DevExpress.Utils
{
    public class OptionsLayoutBase
    {
        public static OptionsLayoutBase FullLayout { get; } = new OptionsLayoutBase();
    }
}

namespace DevExpress.Utils.Serializing.Helpers
{
    public class XtraPropertyInfo
    {
        public XtraPropertyInfo(string name, object value) { Name = name; Value = value; }
        public string Name { get; }
        public object Value { get; set; }
    }

    public interface IXtraPropertyCollection : IEnumerable<XtraPropertyInfo>
    {
        int Count { get; }
    }

    public class XtraPropertyCollection : List<XtraPropertyInfo>, IXtraPropertyCollection
    {
        public void AddRange(IXtraPropertyCollection items) { foreach (var i in items) Add(i); }
    }

    public class SerializationContext
    {
        public static SerializationContext Default { get; } = new SerializationContext();
        public virtual bool ShouldSerializeProperty(object obj, PropertyDescriptor property) => !property.IsReadOnly && property.IsBrowsable;
    }

    public class SerializeHelper
    {
        private SerializationContext _context;

        public SerializeHelper() { }
        public SerializeHelper(object rootObject) { RootObject = rootObject; }

        public object RootObject { get; }
        public SerializationContext Context => _context ?? (_context = CreateSerializationContext());

        protected virtual SerializationContext CreateSerializationContext() => SerializationContext.Default;

        public virtual IXtraPropertyCollection SerializeObject(object obj, OptionsLayoutBase options)
        {
            var result = new XtraPropertyCollection();
            foreach (PropertyDescriptor p in TypeDescriptor.GetProperties(obj))
            {
                if (!Context.ShouldSerializeProperty(obj, p)) continue;
                var conv = p.Converter;
                var v = p.GetValue(obj);
                if (v == null || conv == null || !conv.CanConvertTo(typeof(string)) || !conv.CanConvertFrom(typeof(string))) continue;
                result.Add(new XtraPropertyInfo(p.Name, conv.ConvertToInvariantString(v)));
            }
            return result;
        }
    }

    public class DeserializeHelper
    {
        public DeserializeHelper(object rootObject, bool resetProperties) { RootObject = rootObject; }
        public object RootObject { get; }

        public void DeserializeObject(object obj, IXtraPropertyCollection store, OptionsLayoutBase options)
        {
            var props = TypeDescriptor.GetProperties(obj);
            foreach (var item in store)
            {
                var p = props.Find(item.Name, false);
                if (p == null || p.IsReadOnly) continue;
                var v = item.Value is string s && p.PropertyType != typeof(string) ? p.Converter.ConvertFromInvariantString(s) : item.Value;
                p.SetValue(obj, v);
            }
        }
    }
}

namespace DevExpress.Utils.Serializing
{
    public class XmlXtraSerializer
    {
        protected virtual SerializeHelper CreateSerializeHelper(object rootObj, bool useRootObj) => useRootObj ? new SerializeHelper(rootObj) : new SerializeHelper();

        protected virtual void DeserializeObject(object obj, IXtraPropertyCollection store, OptionsLayoutBase options)
            => new DeserializeHelper(obj, false).DeserializeObject(obj, store, options);

        public virtual void SerializeObject(object obj, Stream stream, string appName)
        {
            var store = CreateSerializeHelper(obj, true).SerializeObject(obj, OptionsLayoutBase.FullLayout);
            var root = new XElement("XtraSerializer", new XAttribute("application", appName ?? string.Empty));
            foreach (var p in store) root.Add(new XElement("property", new XAttribute("name", p.Name), p.Value?.ToString() ?? string.Empty));
            new XDocument(root).Save(stream);
        }

        public void SerializeObject(object obj, string path, string appName)
        {
            using (var s = File.Create(path)) SerializeObject(obj, s, appName);
        }

        public virtual void DeserializeObject(object obj, Stream stream, string appName)
        {
            var doc = XDocument.Load(stream);
            var store = new XtraPropertyCollection();
            foreach (var e in doc.Root.Elements("property")) store.Add(new XtraPropertyInfo((string)e.Attribute("name"), e.Value));
            DeserializeObject(obj, store, OptionsLayoutBase.FullLayout);
        }

        public void DeserializeObject(object obj, string path, string appName)
        {
            using (var s = File.OpenRead(path)) DeserializeObject(obj, s, appName);
        }
    }
}
