/*
 * Stores the grid view's ActiveFilterString under keys prefixed "Filter", through the serializer
 * base class, and on Reset clears every kind of filter on the view.
 */
using DevExpress.XtraGrid.Views.Grid;
using Ralvenor.VoyagerLibrary.Tools.Storage;

namespace NorvoFen.RuntimeGui.ExtendedGrid
{
    internal class FilterSerializer : LayoutSerializerBase
    {
        public FilterSerializer(GridView gridView, IPersistentPairStorage storage, string key) : base(gridView, storage, key) { }

        protected override string KeyPrefix => "Filter";

        /// <summary>
        /// After the base reset, it clears column filters, the active filter and its criteria and
        /// string, and the most-recently-used filter list, and disables the active filter.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            gridView.ClearColumnsFilter();
            gridView.ActiveFilter?.Clear();
            gridView.ActiveFilterEnabled = false;
            gridView.ActiveFilterCriteria = null;
            gridView.ActiveFilterString = null;
            gridView.MRUFilters?.Clear();
        }

        protected override string[] Fields => new[] { "ActiveFilterString" };
    }
}
