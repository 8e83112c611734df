// Stand-in for SQLiteNetExtensions (relations on sqlite-net): replaces its WriteOperations, storing and deleting rows together with their relationships.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SQLite;

namespace SQLiteNetExtensions.Extensions
{
    public static class WriteOperations
    {
        /// <summary>
        /// Inserts the row (a new primary key for an auto-increment key) and stores its relationships: the foreign keys to its
        /// ManyToOne rows, the foreign keys of its OneToMany rows, the intermediate rows of its ManyToMany lists. With recursive,
        /// related rows whose relationship cascades inserts are inserted-or-replaced first.
        /// </summary>
        public static void InsertWithChildren(this SQLiteConnection conn, object element, bool recursive = false)
        {
            write(conn, element, false, recursive, new HashSet<object>(ReferenceComparer.Instance));
        }

        /// <summary>As InsertWithChildren, but a row whose primary key is stored already is replaced.</summary>
        public static void InsertOrReplaceWithChildren(this SQLiteConnection conn, object element, bool recursive = false)
        {
            write(conn, element, true, recursive, new HashSet<object>(ReferenceComparer.Instance));
        }

        public static void InsertOrReplaceAllWithChildren(this SQLiteConnection conn, IEnumerable elements, bool recursive = false)
        {
            var written = new HashSet<object>(ReferenceComparer.Instance);
            foreach (var element in elements) write(conn, element, true, recursive, written);
        }

        /// <summary>
        /// Deletes the row. With recursive, the stored rows of its relationships that cascade deletes go with it (OneToMany rows,
        /// and their own in turn), and so do its intermediate ManyToMany rows; the rows at the other end of a ManyToMany stay.
        /// </summary>
        public static void Delete(this SQLiteConnection conn, object element, bool recursive)
        {
            if (recursive)
            {
                deleteRelated(conn, element.GetType(), Relation.PrimaryKey(conn, element), new HashSet<Tuple<Type, object>>());
            }
            conn.Delete(element);
        }

        public static void DeleteAll(this SQLiteConnection conn, IEnumerable elements, bool recursive = false)
        {
            foreach (var element in elements.Cast<object>().ToList()) conn.Delete(element, recursive);
        }

        /// <summary>Deletes the rows of T with these primary keys (their relationships are left as they are).</summary>
        public static void DeleteAllIds<T>(this SQLiteConnection conn, IEnumerable<object> primaryKeyValues)
        {
            var mapping = conn.GetMapping(typeof(T));
            foreach (var key in primaryKeyValues.ToList())
            {
                conn.Execute($"DELETE FROM \"{mapping.TableName}\" WHERE \"{mapping.PK.Name}\" = ?", key);
            }
        }

        private static void write(SQLiteConnection conn, object element, bool replace, bool recursive, HashSet<object> written)
        {
            if (element == null || !written.Add(element)) return;

            var relations = Relation.Of(element.GetType());
            foreach (var relation in relations)
            {
                var value = relation.Property.GetValue(element);
                switch (relation.Attribute)
                {
                    case Attributes.TextBlobAttribute _:
                        relation.TextProperty.SetValue(element, value == null ? null : JsonConvert.SerializeObject(value));
                        break;

                    case Attributes.ManyToOneAttribute _ when value != null:
                        if (recursive && relation.Attribute.IsCascadeInsert) write(conn, value, true, true, written);
                        var key = Relation.PrimaryKey(conn, value);
                        if (key != null) relation.ForeignKey.SetValue(element, Convert.ChangeType(key, Nullable.GetUnderlyingType(relation.ForeignKey.PropertyType) ?? relation.ForeignKey.PropertyType));
                        break;
                }
            }

            if (replace) conn.InsertOrReplace(element);
            else conn.Insert(element);

            var pk = Relation.PrimaryKey(conn, element);
            foreach (var relation in relations)
            {
                if (!(relation.Property.GetValue(element) is IEnumerable items)) continue;
                var cascade = recursive && relation.Attribute.IsCascadeInsert;
                var list = items.Cast<object>().Where(item => item != null).ToList();

                switch (relation.Attribute)
                {
                    case Attributes.OneToManyAttribute _:
                        foreach (var child in list)
                        {
                            relation.ForeignKey.SetValue(child, Convert.ChangeType(pk, Nullable.GetUnderlyingType(relation.ForeignKey.PropertyType) ?? relation.ForeignKey.PropertyType));
                            if (cascade) write(conn, child, true, true, written);
                        }
                        storeOneToManyKeys(conn, relation, pk, list);
                        break;

                    case Attributes.ManyToManyAttribute manyToMany:
                        if (cascade)
                        {
                            foreach (var target in list) write(conn, target, true, true, written);
                        }
                        storeManyToManyRows(conn, relation, manyToMany.IntermediateType, pk, list);
                        break;
                }
            }
        }

        /// <summary>The stored children point at the parent; rows that pointed at it and are no longer in its list point at none.</summary>
        private static void storeOneToManyKeys(SQLiteConnection conn, Relation relation, object pk, List<object> children)
        {
            var table = Relation.Table(conn, relation.TargetType);
            var foreignKey = Relation.Column(conn, relation.TargetType, relation.ForeignKey);
            var childPk = conn.GetMapping(relation.TargetType).PK.Name;
            var childKeys = children.Select(child => Relation.PrimaryKey(conn, child)).Where(key => key != null).ToList();

            foreach (var childKey in childKeys)
            {
                conn.Execute($"UPDATE \"{table}\" SET \"{foreignKey}\" = ? WHERE \"{childPk}\" = ?", pk, childKey);
            }

            var keep = string.Join(", ", childKeys.Select(_ => "?"));
            conn.Execute($"UPDATE \"{table}\" SET \"{foreignKey}\" = NULL WHERE \"{foreignKey}\" = ?" + (childKeys.Count > 0 ? $" AND \"{childPk}\" NOT IN ({keep})" : ""),
                new[] { pk }.Concat(childKeys).ToArray());
        }

        /// <summary>The intermediate table holds one row for each related row in the list, and no others for this row.</summary>
        private static void storeManyToManyRows(SQLiteConnection conn, Relation relation, Type intermediateType, object pk, List<object> targets)
        {
            var table = Relation.Table(conn, intermediateType);
            var originKey = Relation.Column(conn, intermediateType, relation.OriginKey);
            var targetKey = Relation.Column(conn, intermediateType, relation.TargetKey);
            var wanted = targets.Select(target => Relation.PrimaryKey(conn, target)).Where(key => key != null).Distinct().ToList();
            var stored = conn.QueryScalars<long>($"SELECT \"{targetKey}\" FROM \"{table}\" WHERE \"{originKey}\" = ?", pk);

            foreach (var key in stored.Where(key => wanted.All(w => Convert.ToInt64(w) != key)))
            {
                conn.Execute($"DELETE FROM \"{table}\" WHERE \"{originKey}\" = ? AND \"{targetKey}\" = ?", pk, key);
            }

            foreach (var key in wanted.Where(w => !stored.Contains(Convert.ToInt64(w))))
            {
                var row = Activator.CreateInstance(intermediateType);
                relation.OriginKey.SetValue(row, Convert.ChangeType(pk, Nullable.GetUnderlyingType(relation.OriginKey.PropertyType) ?? relation.OriginKey.PropertyType));
                relation.TargetKey.SetValue(row, Convert.ChangeType(key, Nullable.GetUnderlyingType(relation.TargetKey.PropertyType) ?? relation.TargetKey.PropertyType));
                conn.Insert(row);
            }
        }

        private static void deleteRelated(SQLiteConnection conn, Type type, object pk, HashSet<Tuple<Type, object>> deleting)
        {
            if (pk == null || !deleting.Add(Tuple.Create(type, pk))) return;

            foreach (var relation in Relation.Of(type))
            {
                if (!relation.Attribute.IsCascadeDelete) continue;
                switch (relation.Attribute)
                {
                    case Attributes.OneToManyAttribute _:
                        var table = Relation.Table(conn, relation.TargetType);
                        var foreignKey = Relation.Column(conn, relation.TargetType, relation.ForeignKey);
                        var childPk = conn.GetMapping(relation.TargetType).PK.Name;
                        foreach (var childKey in conn.QueryScalars<long>($"SELECT \"{childPk}\" FROM \"{table}\" WHERE \"{foreignKey}\" = ?", pk))
                        {
                            deleteRelated(conn, relation.TargetType, Convert.ChangeType(childKey, conn.GetMapping(relation.TargetType).PK.ColumnType), deleting);
                            conn.Execute($"DELETE FROM \"{table}\" WHERE \"{childPk}\" = ?", childKey);
                        }
                        break;

                    case Attributes.ManyToManyAttribute manyToMany:
                        conn.Execute($"DELETE FROM \"{Relation.Table(conn, manyToMany.IntermediateType)}\" WHERE \"{Relation.Column(conn, manyToMany.IntermediateType, relation.OriginKey)}\" = ?", pk);
                        break;
                }
            }
        }
    }
}
