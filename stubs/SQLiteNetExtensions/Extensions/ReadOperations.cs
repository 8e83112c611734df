// Stand-in for SQLiteNetExtensions (relations on sqlite-net): replaces its ReadOperations, reading rows together with their related rows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Newtonsoft.Json;
using SQLite;

namespace SQLiteNetExtensions.Extensions
{
    public static class ReadOperations
    {
        /// <summary>The rows read in one call, by type and primary key, and those whose relationships were filled recursively.</summary>
        private sealed class Loaded
        {
            public readonly Dictionary<Tuple<Type, object>, object> Rows = new Dictionary<Tuple<Type, object>, object>();
            public readonly HashSet<object> FilledRecursively = new HashSet<object>(ReferenceComparer.Instance);
        }

        /// <summary>
        /// The rows of T (those that match filter) with their relationships filled one level deep; with recursive, the
        /// relationships that cascade reads are followed further. A row met twice is the same object.
        /// </summary>
        public static List<T> GetAllWithChildren<T>(this SQLiteConnection conn, Expression<Func<T, bool>> filter = null, bool recursive = false)
            where T : new()
        {
            var query = conn.Table<T>();
            var elements = (filter == null ? query : query.Where(filter)).ToList();

            var loaded = new Loaded();
            foreach (var element in elements) remember(conn, element, loaded);
            foreach (var element in elements) fillRelations(conn, element, recursive, loaded);
            return elements;
        }

        /// <summary>The row of T with this primary key, with its relationships as GetAllWithChildren fills them.</summary>
        public static T GetWithChildren<T>(this SQLiteConnection conn, object pk, bool recursive = false) where T : new()
        {
            var element = conn.Get<T>(pk);
            var loaded = new Loaded();
            remember(conn, element, loaded);
            fillRelations(conn, element, recursive, loaded);
            return element;
        }

        private static void remember(SQLiteConnection conn, object element, Loaded loaded)
        {
            var pk = Relation.PrimaryKey(conn, element);
            if (pk != null) loaded.Rows[Tuple.Create(element.GetType(), pk)] = element;
        }

        private static void fillRelations(SQLiteConnection conn, object element, bool recursive, Loaded loaded)
        {
            // A row already filled recursively is not filled again (rows that point at each other).
            if (recursive && !loaded.FilledRecursively.Add(element)) return;

            var pk = Relation.PrimaryKey(conn, element);
            foreach (var relation in Relation.Of(element.GetType()))
            {
                var followOn = recursive && relation.Attribute.IsCascadeRead;
                switch (relation.Attribute)
                {
                    case Attributes.TextBlobAttribute _:
                        var text = (string)relation.TextProperty.GetValue(element);
                        relation.Property.SetValue(element, text == null ? null : JsonConvert.DeserializeObject(text, relation.Property.PropertyType));
                        break;

                    case Attributes.ManyToOneAttribute _:
                        var foreignKey = relation.ForeignKey.GetValue(element);
                        relation.Property.SetValue(element, foreignKey == null ? null : find(conn, relation.TargetType, foreignKey, followOn, loaded));
                        break;

                    case Attributes.OneToManyAttribute _:
                        var children = new List<object>();
                        if (pk != null)
                        {
                            var sql = $"SELECT * FROM \"{Relation.Table(conn, relation.TargetType)}\" WHERE \"{Relation.Column(conn, relation.TargetType, relation.ForeignKey)}\" = ?";
                            foreach (var row in conn.Query(conn.GetMapping(relation.TargetType), sql, pk))
                            {
                                var key = Tuple.Create(relation.TargetType, Relation.PrimaryKey(conn, row));
                                if (loaded.Rows.TryGetValue(key, out var known))
                                {
                                    if (followOn) fillRelations(conn, known, true, loaded);
                                    children.Add(known);
                                    continue;
                                }

                                loaded.Rows[key] = row;
                                relation.Inverse?.SetValue(row, element);
                                if (followOn) fillRelations(conn, row, true, loaded);
                                children.Add(row);
                            }
                        }
                        relation.Property.SetValue(element, relation.MakeList(children));
                        break;

                    case Attributes.ManyToManyAttribute manyToMany:
                        var related = new List<object>();
                        if (pk != null)
                        {
                            var sql = $"SELECT \"{Relation.Column(conn, manyToMany.IntermediateType, relation.TargetKey)}\" FROM \"{Relation.Table(conn, manyToMany.IntermediateType)}\" " +
                                      $"WHERE \"{Relation.Column(conn, manyToMany.IntermediateType, relation.OriginKey)}\" = ?";
                            foreach (var targetKey in conn.QueryScalars<long>(sql, pk))
                            {
                                var target = find(conn, relation.TargetType, Convert.ChangeType(targetKey, conn.GetMapping(relation.TargetType).PK.ColumnType), followOn, loaded);
                                if (target != null) related.Add(target);
                            }
                        }
                        relation.Property.SetValue(element, relation.MakeList(related));
                        break;
                }
            }
        }

        private static object find(SQLiteConnection conn, Type type, object pk, bool withRelations, Loaded loaded)
        {
            var key = Tuple.Create(type, pk);
            if (loaded.Rows.TryGetValue(key, out var known))
            {
                if (withRelations) fillRelations(conn, known, true, loaded);
                return known;
            }

            var element = conn.Find(pk, conn.GetMapping(type));
            if (element == null) return null;

            loaded.Rows[key] = element;
            if (withRelations) fillRelations(conn, element, true, loaded);
            return element;
        }
    }
}
