/*
 * An immutable value describing one index in a database schema: its catalog, schema, index name,
 * index type and owning table, all fixed by the constructor and read through getters.
 */
namespace Ralvenor.VoyagerLibrary.Data.Common
{
    using System.Diagnostics;

    [DebuggerDisplay("TableName = {tableName}, IndexName = {indexName}, IndexType = {indexType}")]
    public struct SchemaIndexInfo
    {
        private readonly string _catalogName;
        private readonly string _indexName;
        private readonly SchemaIndexType _indexType;
        private readonly string _schemaName;
        private readonly string _tableName;

        /// <summary>
        /// The table name comes last, after the index type, so positional arguments must keep that
        /// order. As a struct, a default instance has null names and the zero value of
        /// SchemaIndexType.
        /// </summary>
        public SchemaIndexInfo(string catalogName, string schemaName, string indexName, SchemaIndexType indexType, string tableName)
        {
            _catalogName = catalogName;
            _schemaName = schemaName;
            _indexName = indexName;
            _indexType = indexType;
            _tableName = tableName;
        }

        public string CatalogName
        {
            get { return _catalogName; }
        }

        public string SchemaName
        {
            get { return _schemaName; }
        }

        public string IndexName
        {
            get { return _indexName; }
        }

        public SchemaIndexType IndexType
        {
            get { return _indexType; }
        }

        public string TableName
        {
            get { return _tableName; }
        }
    }
}
