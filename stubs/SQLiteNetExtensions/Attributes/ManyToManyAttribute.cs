// Stand-in for SQLiteNetExtensions (relations on sqlite-net): replaces its ManyToManyAttribute, rows linked through an intermediate table that holds a foreign key to each side.
using System;

namespace SQLiteNetExtensions.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ManyToManyAttribute : RelationshipAttribute
    {
        public ManyToManyAttribute(Type intermediateType)
        {
            IntermediateType = intermediateType;
        }

        public Type IntermediateType { get; }
    }
}
