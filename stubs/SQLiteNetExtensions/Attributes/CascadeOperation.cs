// Stand-in for SQLiteNetExtensions (relations on sqlite-net): replaces its CascadeOperation, which operations a relationship carries to the related rows.
using System;

namespace SQLiteNetExtensions.Attributes
{
    [Flags]
    public enum CascadeOperation
    {
        None = 0,
        CascadeRead = 1,
        CascadeInsert = 2,
        CascadeDelete = 4,
        All = CascadeRead | CascadeInsert | CascadeDelete
    }
}
