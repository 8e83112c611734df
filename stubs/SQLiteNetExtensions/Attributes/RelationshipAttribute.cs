// Stand-in for SQLiteNetExtensions (relations on sqlite-net): replaces its RelationshipAttribute, the base of the relationship attributes; sqlite-net stores no column for such a property.
using SQLite;

namespace SQLiteNetExtensions.Attributes
{
    public abstract class RelationshipAttribute : IgnoreAttribute
    {
        public CascadeOperation CascadeOperations { get; set; }

        internal bool IsCascadeRead => (CascadeOperations & CascadeOperation.CascadeRead) != 0;

        internal bool IsCascadeInsert => (CascadeOperations & CascadeOperation.CascadeInsert) != 0;

        internal bool IsCascadeDelete => (CascadeOperations & CascadeOperation.CascadeDelete) != 0;
    }
}
