/*
 * Describes one property by name, with its type, editor and converter held as assembly-qualified
 * type name strings, plus category, description, default value and a Unique string. The public
 * constructors take Type objects and turn them into these names. The private constructors chain so
 * that the longest one adds the editor and converter names on top of the shared fields.
 */
using System;

namespace NorvoFen.RuntimeBase.Sys.Properties
{
    public class PropertySpec
    {

        /// <summary>
        /// Leaves category, description, default value, editor, converter and Unique null.
        /// </summary>
        public PropertySpec(String name, Type type)
            : this(name, type.AssemblyQualifiedName, null, null, null, null)
        {
        }

        private PropertySpec(String name, String type, String category,
            String description, Object defaultValue, String unique)
        {
            Name = name;
            Unique = unique;
            TypeName = type;
            Category = category;
            Description = description;
            DefaultValue = defaultValue;
            Attributes = null;
        }

        private PropertySpec(String name, String type, String category,
            String description, Object defaultValue, String editor,
            String typeConverter, String unique)
            : this(name, type, category, description, defaultValue, unique)
        {
            EditorTypeName = editor;
            ConverterTypeName = typeConverter;
        }

        /// <summary>
        /// Editor and converter may be null and then stay null; type must not be null, since its
        /// AssemblyQualifiedName is read directly.
        /// </summary>
        public PropertySpec(String name, Type type, String category,
            String description, Object defaultValue, Type editor,
            Type typeConverter, String unique)
            : this(name, type.AssemblyQualifiedName, category, description, defaultValue,
                  editor == null ? null : editor.AssemblyQualifiedName,
                  typeConverter == null ? null : typeConverter.AssemblyQualifiedName, unique)
        {
        }

        /// <summary>
        /// Starts null; only this property and Tag can be changed after construction.
        /// </summary>
        public Attribute[] Attributes { get; set; }

        public String Category { get; private set; }

        public String ConverterTypeName { get; private set; }

        public Object DefaultValue { get; private set; }

        public String Description { get; private set; }

        public String EditorTypeName { get; private set; }

        public String Name { get; private set; }

        public String Unique { get; private set; }

        public String TypeName { get; private set; }

        public Object Tag { get; set; }
    }
}
