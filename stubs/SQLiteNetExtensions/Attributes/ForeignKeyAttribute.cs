// Stand-in for SQLiteNetExtensions (relations on sqlite-net): replaces its ForeignKeyAttribute, the column that holds the primary key of a row of ForeignType.
using System;

namespace SQLiteNetExtensions.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ForeignKeyAttribute : Attribute
    {
        public ForeignKeyAttribute(Type foreignType)
        {
            ForeignType = foreignType;
        }

        public Type ForeignType { get; }
    }
}
