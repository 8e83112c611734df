// Keeps named properties of a grid view in a pair storage under "<KeyPrefix>.<key>.<property>": Save, Load and Reset.
using DevExpress.XtraGrid.Views.Grid;
using Ralvenor.VoyagerLibrary.Tools.Storage;

namespace NorvoFen.RuntimeGui.ExtendedGrid
{
    internal abstract class LayoutSerializerBase
    {
        protected readonly GridView gridView;
        private readonly IPersistentPairStorage _storage;
        private readonly string _key;

        protected LayoutSerializerBase(GridView gridView, IPersistentPairStorage storage, string key)
        {
            this.gridView = gridView;
            _storage = storage;
            _key = key;
        }

        protected abstract string KeyPrefix { get; }

        protected abstract string[] Fields { get; }

        private string storageName(string field) => KeyPrefix + "." + _key + "." + field;

        public void Save()
        {
            foreach (string field in Fields)
            {
                _storage.PersistValue(storageName(field), gridView.GetType().GetProperty(field).GetValue(gridView, null));
            }
            _storage.Flush();
        }

        public void Load()
        {
            foreach (string field in Fields)
            {
                object value = _storage.RetrieveValue(storageName(field), null);
                if (value != null)
                {
                    gridView.GetType().GetProperty(field).SetValue(gridView, value, null);
                }
            }
        }

        public virtual void Reset()
        {
            foreach (string field in Fields)
            {
                _storage.DeleteValue(storageName(field));
            }
            _storage.Flush();
        }
    }
}
