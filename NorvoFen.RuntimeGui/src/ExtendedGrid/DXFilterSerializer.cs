/*
 * An XML layout serializer for filters. Every serialize helper it creates uses one shared
 * filter-specific serialization context. On deserialization, the incoming property store is copied
 * into a fresh collection and handed to a plain DeserializeHelper.
 */
using DevExpress.Utils;
using DevExpress.Utils.Serializing;
using DevExpress.Utils.Serializing.Helpers;

namespace NorvoFen.RuntimeGui.ExtendedGrid
{
    /// <summary>
    /// Serializes the layout of the filters.
    /// </summary>
    public class DXFilterSerializer:XmlXtraSerializer

    {
        protected override SerializeHelper CreateSerializeHelper(object rootObj, bool useRootObj)
        {
            return useRootObj ? new FilterSerializeHelper(rootObj) : new FilterSerializeHelper();
        }


        protected override void DeserializeObject(object obj, IXtraPropertyCollection store, OptionsLayoutBase options)
        {
            // A null options argument means the full layout is restored. A null store leaves the
            // object unchanged.
            if (options == null) options = OptionsLayoutBase.FullLayout;
            if (store == null) return;
            // The store's entries are added to a new collection, so the helper reads that
            // collection rather than the caller's store.
            var PropertyStore = new XtraPropertyCollection();
            PropertyStore.AddRange(store);
            var deserializeHelper = new DeserializeHelper(obj, false);
            deserializeHelper.DeserializeObject(obj, PropertyStore, options);
        }
    }

    public class FilterSerializeHelper : SerializeHelper
    {
        public FilterSerializeHelper() { }
        public FilterSerializeHelper(object rootObject) : base(rootObject) { }

        protected override SerializationContext CreateSerializationContext()
        {
            return FilterSerializationContext.Default;
        }
    }
}
