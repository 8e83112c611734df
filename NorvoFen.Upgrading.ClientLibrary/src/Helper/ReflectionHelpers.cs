/*
 * Gives name-based reflection access to fields, properties and methods, including private and
 * inherited ones. The GetAll helpers take DeclaredOnly members of each type and recurse into
 * BaseType, so the sequence lists the most derived type's members first. The lookup helpers take
 * the first name that matches case-insensitively, so a derived member hides a base member of the
 * same name. A null target or a missing member yields default(T), or nothing at all for the
 * setters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace NorvoFen.Upgrading.ClientLibrary.Helper
{
    internal static class ReflectionHelpers
    {
        /// <summary>
        /// DeclaredOnly at each level plus recursion is what brings in private fields of base
        /// classes, which a single GetFields call on the derived type would skip. The recursion
        /// stops after object, whose BaseType is null.
        /// </summary>
        public static IEnumerable<FieldInfo> GetAllFields(Type t)
        {
            if (t == null)
            {
                return Enumerable.Empty<FieldInfo>();
            }

            return t.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .Concat(GetAllFields(t.BaseType));
        }

        /// <summary>
        /// Same walk, restricted to static fields of each type in the chain.
        /// </summary>
        public static IEnumerable<FieldInfo> GetAllStaticFields(Type t)
        {
            if (t == null)
            {
                return Enumerable.Empty<FieldInfo>();
            }

            return t.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly)
                    .Concat(GetAllStaticFields(t.BaseType));
        }

        public static IEnumerable<PropertyInfo> GetAllProperties(Type t)
        {
            if (t == null)
            {
                return Enumerable.Empty<PropertyInfo>();
            }

            // ReSharper disable once BadPreprocessorIndent
            return t.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static
                                   | BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.GetProperty)
            .Concat(GetAllProperties(t.BaseType));
        }

        /// <summary>
        /// Overloads appear as separate entries, and CallMethod&lt;T&gt; takes the first one by
        /// name without looking at parameter types or count.
        /// </summary>
        public static IEnumerable<MethodInfo> GetAllMethods(Type t)
        {
            if (t == null)
            {
                return Enumerable.Empty<MethodInfo>();
            }

            // ReSharper disable once BadPreprocessorIndent
            return t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static
                                | BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.GetProperty)
            .Concat(GetAllMethods(t.BaseType));
        }

        /// <summary>
        /// The (T) cast unboxes the value exactly: a property of type int read as long throws
        /// InvalidCastException.
        /// </summary>
        public static T GetProperty<T>(this object o, string propertyName)
        {
            if (o == null)
            {
                return default(T);
            }

            // "name" matches a property declared as "Name".
            PropertyInfo pro = GetAllProperties(o.GetType())
                                .FirstOrDefault(f => string.Equals(f.Name,
                                                                   propertyName,
                                                                   StringComparison.InvariantCultureIgnoreCase));

            return pro != null
                ? (T)pro.GetValue(o)
                : default(T);
        }

        public static void SetProperty<T>(this object o, string propertyName, T propertyValue)
        {
            if (o != null)
            {
                PropertyInfo pro = GetAllProperties(o.GetType())
                                    .FirstOrDefault(f => string.Equals(f.Name,
                                                                       propertyName,
                                                                       StringComparison.InvariantCultureIgnoreCase));

                // A missing property is ignored. An existing property without a setter makes
                // SetValue throw.
                pro?.SetValue(o, propertyValue);
            }
        }

        public static T GetField<T>(this object o, string fieldName)
        {
            if (o == null)
            {
                return default(T);
            }

            // ReSharper disable once BadPreprocessorIndent
            FieldInfo fi = GetAllFields(o.GetType())
                            .FirstOrDefault(f => string.Equals(f.Name,
                                                               fieldName,
                                                               StringComparison.InvariantCultureIgnoreCase));

            return fi != null
                ? (T)fi.GetValue(o)
                : default(T);
        }

        /// <summary>
        /// A null fromType gives an empty field list, so the result is default(T).
        /// </summary>
        public static T GetStaticField<T>(this Type fromType, string fieldName)
        {
            // ReSharper disable once BadPreprocessorIndent
            FieldInfo fi = GetAllStaticFields(fromType)
                                   .FirstOrDefault(f => string.Equals(f.Name,
                                                                      fieldName,
                                                                      StringComparison.InvariantCultureIgnoreCase));

            // Static fields are read with a null target.
            return fi != null
                ? (T)fi.GetValue(null)
                : default(T);
        }

        public static void SetField<T>(this object o, string fieldName, T value)
        {
            if (o != null)
            {
                // ReSharper disable once BadPreprocessorIndent
                FieldInfo fi = GetAllFields(o.GetType())
                                .FirstOrDefault(f => string.Equals(f.Name,
                                                                   fieldName,
                                                                   StringComparison.InvariantCultureIgnoreCase));

                fi?.SetValue(o, value);
            }
        }

        /// <summary>
        /// The arguments are passed through unchanged. A count or type mismatch makes Invoke throw
        /// rather than return default.
        /// </summary>
        public static T CallMethod<T>(this object o, string methodName, params object[] parameters)
        {
            if (o == null)
            {
                return default(T);
            }

            MethodInfo method = GetAllMethods(o.GetType())
                                 .FirstOrDefault(f => string.Equals(f.Name,
                                                                    methodName,
                                                                    StringComparison.InvariantCultureIgnoreCase));

            return method != null
                ? (T)method.Invoke(o, parameters)
                : default(T);
        }

        public static void CallMethod(this object o, string methodName, params object[] parameters)
        {
            if (o != null)
            {
                // Unlike CallMethod<T>, this looks only at methods declared on the runtime type
                // itself, with case-sensitive name matching. Base-class methods are not found, and
                // an overloaded name throws AmbiguousMatchException.
                var mi = o.GetType().GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance | BindingFlags.DeclaredOnly | BindingFlags.GetProperty);
                mi?.Invoke(o, parameters);
            }
        }
    }
}
