// Stand-in for SQLiteNetExtensions (relations on sqlite-net): replaces its TextBlobAttribute, a property kept as JSON text in another (string) property.
using System;

namespace SQLiteNetExtensions.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class TextBlobAttribute : RelationshipAttribute
    {
        public TextBlobAttribute(string textProperty)
        {
            TextProperty = textProperty;
        }

        public string TextProperty { get; }
    }
}
