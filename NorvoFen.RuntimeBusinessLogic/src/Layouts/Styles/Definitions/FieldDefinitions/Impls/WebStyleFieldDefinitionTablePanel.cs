/*
 * Describes a grid-layout container whose row and column definitions are stored as JSON arrays in
 * DynamicSettings. The Rows and Columns getters each build an IntelliList that deserializes the
 * current JSON into a private list. Every mutating call on that list re-serializes the whole list
 * back under the same key. Scalar options are plain strings with defaults supplied on read.
 * TablePanelRow and TablePanelColumn are the element types, and their ToString gives German
 * display text for each sizing style.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls
{
    /// <summary>
    /// Unlike the other single-line-style fields, this container can be resized vertically, has no
    /// label and is marked GUI-only.
    /// </summary>
    public sealed class WebStyleFieldDefinitionTablePanel :
          WebStyleFieldDefinitionContainerBase
    {
        public WebStyleFieldDefinitionTablePanel(IArticleStyleLike style)
            : base(StyleFieldType.TablePanel, style)
        {
        }

        public override bool IsCapableOfBeingResizedInY
        {
            get { return true; }
        }

        public override bool IsHtmlFieldType
        {
            get { return false; }
        }

        /// <summary>
        /// Kept out of JSON serialization, so the provider object, which references this
        /// definition, is not written out.
        /// </summary>
        [JsonIgnore]
        public override StyleFieldDefinitionPropertyGridProviderBase PropertyGridProvider
        {
            get { 
                return new StyleFieldDefinitionPropertyGridProviderTablePanel(this); 
            }
        }

        public override bool HasLabel
        {
            get { return false; }
        }

        public override bool IsForGuiOnly
        {
            get { return true; }
        }

        /// <summary>
        /// Pinned to true: the setter ignores its argument and stores true in the base.
        /// </summary>
        public override bool TreatAsSingleLine
        {
            get
            {
                return true;
            }
            set
            {
                base.TreatAsSingleLine = true;
            }
        }

        public override bool WantShowLabel
        {
            get { return false; }
        }

        /// <summary>
        /// Tri-state: a null or empty setting reads as null, meaning "not specified". Assigning
        /// null stores null, so the value reads back as null.
        /// </summary>
        public bool? AutoScroll
        {
            get
            {
                string val = DynamicSettings["autoScroll"];
                if (!string.IsNullOrEmpty(val))
                    return ConvertHelper.ToBoolean(val);
                return null;
            }
            set
            {
                DynamicSettings["autoScroll"] = value?.ToString();
            }
        }

        /// <summary>
        /// Each read creates a new IntelliList from the current "rows" JSON. Edits made through
        /// that list are written back at once. The setter serializes the whole assigned list as a
        /// JSON array.
        /// </summary>
        public IntelliList<TablePanelRow> Rows { 
            get
            {
                return new IntelliList<TablePanelRow>(DynamicSettings, "rows");
            }
            set
            {
                string newValue = JsonConvert.SerializeObject(value);
                DynamicSettings["rows"] = newValue;
            }
        }

        /// <summary>
        /// Same behaviour as Rows, stored under the "columns" key.
        /// </summary>
        public IntelliList<TablePanelColumn> Columns { 
            get
            {
                return new IntelliList<TablePanelColumn>(DynamicSettings, "columns");
            }
            set
            {
                DynamicSettings["columns"] = JsonConvert.SerializeObject(value);
            }
        }
        public bool UseSkinIndents
        {
            get { return ConvertHelper.ToBoolean(DynamicSettings["useSkinIndents"]); }
            set { DynamicSettings["useSkinIndents"] = value.ToString(); }
        }

        /// <summary>
        /// Reads true if either the local flag or the persisted "widgets.tablePanel.forceShowGrid"
        /// value is true. Setting false therefore still reads true while the persisted value forces
        /// the grid, because the setter only writes the local flag.
        /// </summary>
        public bool ShowGrid
        {
            get { return (ConvertHelper.ToBoolean(DynamicSettings["showGrid"]) || ConvertHelper.ToBoolean(PersistanceHelper.RestoreValue("widgets.tablePanel.forceShowGrid"))); }
            set { DynamicSettings["showGrid"] = value.ToString(); }
        }

        /// <summary>
        /// Parsed by enum name, with Auto as the fallback, and written back with the enum's
        /// ToString.
        /// </summary>
        public AddStuffing WantAddStuffingColumn
        {
            get { return ConvertHelper.ToEnum<AddStuffing>(DynamicSettings["wantAddStuffingColumn"], AddStuffing.Auto); }
            set { DynamicSettings["wantAddStuffingColumn"] = value.ToString(); }
        }

        public AddStuffing WantAddStuffingRow
        {
            get { return ConvertHelper.ToEnum<AddStuffing>(DynamicSettings["wantAddStuffingRow"], AddStuffing.Auto); }
            set { DynamicSettings["wantAddStuffingRow"] = value.ToString(); }
        }

        /// <summary>
        /// A list view over a JSON array held in a settings dictionary. Reads are served from the
        /// in-memory copy. Each mutating call rewrites the entire array under the key, so the
        /// dictionary and the list stay in step as long as all changes go through this instance.
        /// </summary>
        public sealed class IntelliList<T> : IList<T>, IList
        {
            private readonly StringStringDictionary _dic;
            private readonly string _key;
            private readonly List<T> _items; 

            /// <summary>
            /// A null entry becomes an empty string before unescaping. When deserialization yields
            /// null, as it does for empty input, a new empty list is returned instead.
            /// </summary>
            private List<T> getFromDic()
            {
                return JsonConvert.DeserializeObject<T[]>(
                    (NorvoFenJsonHelper.CheckUnescapeJson (_dic[_key] ?? string.Empty)) ?? string.Empty)?.ToList () ?? new List<T>();
            }

            /// <summary>
            /// Replaces the whole stored value on every call. No partial update is made.
            /// </summary>
            private void putToDic(IEnumerable<T> items)
            {
                _dic[_key] = JsonConvert.SerializeObject(items);
            }

            /// <summary>
            /// Takes a snapshot of the stored JSON. Later writes made directly to the dictionary,
            /// or through another IntelliList, are not seen by this instance.
            /// </summary>
            public IntelliList(StringStringDictionary dic, string key)
            {
                _dic = dic;
                _key = key;
                _items = getFromDic().ToList();
            }

            public IEnumerator<T> GetEnumerator()
            {
                return _items.GetEnumerator();
            }

            /// <summary>
            /// Serializes the list itself, which produces the same JSON array that is stored.
            /// </summary>
            public override string ToString()
            {
                return JsonConvert.SerializeObject(this);
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return _items.GetEnumerator();
            }

            public void Add(T item)
            {
                _items.Add(item);
                putToDic(_items);
            }

            /// <summary>
            /// Delegates to List's non-generic Add, which rejects values not assignable to T. It
            /// returns the new index and then writes the list back.
            /// </summary>
            public int Add(object value)
            {
                var result = ((IList)_items).Add(value);
                putToDic(_items);
                return result;
            }

            public void Clear()
            {
                _items.Clear();
                putToDic(_items);
            }

            /// <summary>
            /// Read-only members such as Contains, IndexOf, CopyTo and Count only consult the
            /// in-memory list and never touch the dictionary.
            /// </summary>
            public bool Contains(object value)
            {
                return ((IList)_items).Contains(value);
            }

            public int IndexOf(object value)
            {
                return ((IList)_items).IndexOf(value);
            }

            public void Insert(int index, object value)
            {
                ((IList)_items).Insert(index, value);
                putToDic(_items);
            }

            public void Remove(object value)
            {
                ((IList)_items).Remove(value);
                putToDic(_items);
            }

            public bool Contains(T item)
            {
                return _items.Contains(item);
            }

            public void CopyTo(T[] array, int arrayIndex)
            {
                _items.CopyTo(array, arrayIndex);
            }

            /// <summary>
            /// Writes back even when the item was not found and false is returned.
            /// </summary>
            public bool Remove(T item)
            {
                var result = _items.Remove(item);
                putToDic(_items);
                return result;
            }

            public void CopyTo(Array array, int index)
            {
                ((IList)_items).CopyTo(array, index);
            }

            public int Count
            {
                get { return _items.Count; }
            }

            public bool IsSynchronized
            {
                get { return ((IList)_items).IsSynchronized; }
            }

            public object SyncRoot
            {
                get { return ((IList)_items).SyncRoot; }
            }

            /// <summary>
            /// Always writable, so every mutating member below is expected to be used and each one
            /// persists its change.
            /// </summary>
            public bool IsReadOnly
            {
                get
                {
                    return false;
                }
            }

            /// <summary>
            /// The non-generic indexer also persists on set, matching the typed indexer.
            /// </summary>
            object IList.this[int index]
            {
                get
                {
                    return _items[index];
                }
                set
                {
                    ((IList)_items)[index] = value;
                    putToDic(_items);
                }
            }

            public int IndexOf(T item)
            {
                return _items.IndexOf(item);
            }

            public void Insert(int index, T item)
            {
                _items.Insert(index, item);
                putToDic(_items);
            }

            public void RemoveAt(int index)
            {
                _items.RemoveAt(index);
                putToDic(_items);
            }

            public bool IsFixedSize
            {
                get { return ((IList)_items).IsFixedSize; }
            }

            /// <summary>
            /// Replacing an element persists it. Changing a property on an element returned by the
            /// getter does not, until some other mutating call rewrites the list.
            /// </summary>
            public T this[int index]
            {
                get
                {
                    return _items[index];
                }
                set
                {
                    _items[index] = value;
                    putToDic(_items);
                }
            }
        }
    }
    /// <summary>
    /// One row definition in the panel's layout: its sizing style and a height whose unit depends
    /// on that style.
    /// </summary>
    public sealed class TablePanelRow
    {
        [System.ComponentModel.Description("Stil")]
        public TablePanelColumnOrRowStyle Style { get; set; }

        [System.ComponentModel.Description("Höhe")]
        public int Height { get; set; }

        /// <summary>
        /// Builds a German label from the style. For example, Absolute with height 40 gives "Zeile
        /// 40 Pixel", and Relative with 25 gives "Zeile 25 %". An undefined enum value throws.
        /// </summary>
        public override string ToString()
        {
            switch (Style)
            {
                case TablePanelColumnOrRowStyle.Absolute:
                    return $"Zeile {Height} Pixel";
                case TablePanelColumnOrRowStyle.Relative:
                    return $"Zeile {Height} %";
                case TablePanelColumnOrRowStyle.AutoSize:
                    return $"Zeile Automatisch";
                case TablePanelColumnOrRowStyle.Separator:
                    return $"Zeile Separator";
                default:
                    throw new ArgumentOutOfRangeException(nameof(Style), Style, null);
            }
        }
    }

    /// <summary>
    /// One column definition in the panel's layout, mirroring TablePanelRow with a width in place
    /// of the height.
    /// </summary>
    public sealed class TablePanelColumn
    {

        [System.ComponentModel.Description("Stil")]
        public TablePanelColumnOrRowStyle Style { get; set; }

        [System.ComponentModel.Description("Breite")]
        public int Width { get; set; }

        /// <summary>
        /// Same mapping as TablePanelRow.ToString, using "Spalte" and the width. For example,
        /// Absolute with 120 gives "Spalte 120 Pixel".
        /// </summary>
        public override string ToString()
        {
            switch (Style)
            {
                case TablePanelColumnOrRowStyle.Absolute:
                    return $"Spalte {Width} Pixel";
                case TablePanelColumnOrRowStyle.Relative:
                    return $"Spalte {Width} %";
                case TablePanelColumnOrRowStyle.AutoSize:
                    return $"Spalte Automatisch";
                case TablePanelColumnOrRowStyle.Separator:
                    return $"Spalte Separator";
                default:
                    throw new ArgumentOutOfRangeException(nameof(Style), Style, null);
            }
        }
    }
}
