// Stand-in for SQLiteNetExtensions (relations on sqlite-net): the relationship properties of a model type, found from their attributes (own helper of this stand-in).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Extensions
{
    internal sealed class Relation
    {
        private static readonly ConcurrentDictionary<Type, Relation[]> cache = new ConcurrentDictionary<Type, Relation[]>();

        public PropertyInfo Property { get; private set; }
        public RelationshipAttribute Attribute { get; private set; }

        /// <summary>The related type: the property's type, or the element type of its list.</summary>
        public Type TargetType { get; private set; }

        /// <summary>ManyToOne: the key on this type; OneToMany: the key on the element type that points back here.</summary>
        public PropertyInfo ForeignKey { get; private set; }

        /// <summary>OneToMany: the element type's ManyToOne property back to this type, if any.</summary>
        public PropertyInfo Inverse { get; private set; }

        /// <summary>ManyToMany: the intermediate type's keys to this type and to the related type.</summary>
        public PropertyInfo OriginKey { get; private set; }
        public PropertyInfo TargetKey { get; private set; }

        public PropertyInfo TextProperty { get; private set; }

        public static Relation[] Of(Type type) => cache.GetOrAdd(type, find);

        private static Relation[] find(Type type)
        {
            var result = new List<Relation>();
            foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var attribute = property.GetCustomAttribute<RelationshipAttribute>(true);
                if (attribute == null) continue;

                var relation = new Relation { Property = property, Attribute = attribute };
                switch (attribute)
                {
                    case TextBlobAttribute textBlob:
                        relation.TextProperty = type.GetProperty(textBlob.TextProperty) ??
                            throw new InvalidOperationException($"{type.Name}.{property.Name}: text property '{textBlob.TextProperty}' not found.");
                        break;
                    case ManyToOneAttribute _:
                        relation.TargetType = property.PropertyType;
                        relation.ForeignKey = foreignKey(type, relation.TargetType, property);
                        break;
                    case OneToManyAttribute _:
                        relation.TargetType = elementType(property);
                        relation.ForeignKey = foreignKey(relation.TargetType, type, property);
                        relation.Inverse = relation.TargetType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                            .FirstOrDefault(p => p.PropertyType == type && p.IsDefined(typeof(ManyToOneAttribute), true));
                        break;
                    case ManyToManyAttribute manyToMany:
                        relation.TargetType = elementType(property);
                        relation.OriginKey = foreignKey(manyToMany.IntermediateType, type, property);
                        relation.TargetKey = foreignKey(manyToMany.IntermediateType, relation.TargetType, property);
                        break;
                }
                result.Add(relation);
            }
            return result.ToArray();
        }

        private static PropertyInfo foreignKey(Type onType, Type pointsTo, PropertyInfo relationProperty)
        {
            return onType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                       .FirstOrDefault(p => p.GetCustomAttribute<ForeignKeyAttribute>(true)?.ForeignType == pointsTo) ??
                   throw new InvalidOperationException(
                       $"{relationProperty.DeclaringType?.Name}.{relationProperty.Name}: no [ForeignKey(typeof({pointsTo.Name}))] on {onType.Name}.");
        }

        private static Type elementType(PropertyInfo property)
        {
            var type = property.PropertyType;
            if (type.IsArray) return type.GetElementType();
            return type.IsGenericType ? type.GetGenericArguments()[0] : throw new InvalidOperationException($"{property.Name}: not a list.");
        }

        /// <summary>A List of the element type (or an array, if the property is one) holding the items.</summary>
        public object MakeList(IEnumerable items)
        {
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(TargetType));
            foreach (var item in items) list.Add(item);
            if (!Property.PropertyType.IsArray) return list;

            var array = Array.CreateInstance(TargetType, list.Count);
            list.CopyTo(array, 0);
            return array;
        }

        public static object PrimaryKey(SQLiteConnection conn, object element) =>
            conn.GetMapping(element.GetType()).PK?.GetValue(element);

        public static string Column(SQLiteConnection conn, Type type, PropertyInfo property) =>
            conn.GetMapping(type).FindColumnWithPropertyName(property.Name).Name;

        public static string Table(SQLiteConnection conn, Type type) => conn.GetMapping(type).TableName;
    }
}
