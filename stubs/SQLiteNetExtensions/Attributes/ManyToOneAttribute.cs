// Stand-in for SQLiteNetExtensions (relations on sqlite-net): replaces its ManyToOneAttribute, the row that this row's foreign key to the property's type points at.
using System;

namespace SQLiteNetExtensions.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ManyToOneAttribute : RelationshipAttribute
    {
    }
}
