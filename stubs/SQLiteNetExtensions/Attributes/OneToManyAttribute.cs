// Stand-in for SQLiteNetExtensions (relations on sqlite-net): replaces its OneToManyAttribute, the rows of the list's element type whose foreign key points at this row.
using System;

namespace SQLiteNetExtensions.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class OneToManyAttribute : RelationshipAttribute
    {
    }
}
