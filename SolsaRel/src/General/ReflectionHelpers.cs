/*
 * Reads and writes fields, properties and methods by name through reflection, across a type and
 * all its base types. Each GetAll helper takes the members a type declares itself and then
 * recurses into BaseType until it reaches null. Because of this, private members of base classes
 * are included and the most derived type's members come first. The extension methods pick the
 * first name match, ignoring case. They return default(T), or do nothing, when the target is null
 * or no member matches.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

#endregion

namespace SolsaRel.General
{
    public static class ReflectionHelpers
    {
        /// <summary>
        /// DeclaredOnly stops each level from repeating inherited public members, because the
        /// recursion adds every base level itself. The null BaseType above object ends the chain
        /// with an empty sequence.
        /// </summary>
        public static IEnumerable<FieldInfo> GetAllFields(Type t)
        {
            if (t == null)
                return Enumerable.Empty<FieldInfo>();

            return t.GetFields(BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Concat(GetAllFields(t.BaseType));
        }

        public static IEnumerable<FieldInfo> GetAllStaticFields(Type t)
        {
            if (t == null)
                return Enumerable.Empty<FieldInfo>();

            return t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Concat(GetAllStaticFields(t.BaseType));
        }

        public static IEnumerable<PropertyInfo> GetAllProperties(Type t)
        {
            if (t == null)
                return Enumerable.Empty<PropertyInfo>();

            return t.GetProperties(BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty | BindingFlags.DeclaredOnly)
                    .Concat(GetAllProperties(t.BaseType));
        }

        public static IEnumerable<MethodInfo> GetAllMethods(Type t)
        {
            if (t == null)
                return Enumerable.Empty<MethodInfo>();

            return t.GetMethods(BindingFlags.Static | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty | BindingFlags.DeclaredOnly)
                    .Concat(GetAllMethods(t.BaseType));
        }

        public static T GetProperty<T>(this object o, string propertyName)
        {
            if (o == null)
                return default(T);

            // The name comparison ignores case. If two members differ only in case, or a derived
            // member shares a name with a base member, the first one in the derived-first order is
            // used.
            var p = GetAllProperties(o.GetType()).FirstOrDefault(f => string.Equals(f.Name, propertyName, StringComparison.InvariantCultureIgnoreCase));
            if (p != null)
                return (T) p.GetValue(o, new object[0]);

            return default(T);
        }

        public static T GetField<T>(this object o, string fieldName)
        {
            if (o == null)
                return default(T);

            var f = GetAllFields(o.GetType()).FirstOrDefault(f2 => string.Equals(f2.Name, fieldName, StringComparison.InvariantCultureIgnoreCase));
            if (f != null)
                return (T) f.GetValue(o);

            return default(T);
        }

        public static T GetStaticField<T>(this Type fromType, string fieldName)
        {
            // A null type yields an empty sequence, so the result is default(T). GetValue gets
            // null because a static field has no instance.
            var f = GetAllStaticFields(fromType).FirstOrDefault(f2 => string.Equals(f2.Name, fieldName, StringComparison.InvariantCultureIgnoreCase));
            if (f != null)
                return (T) f.GetValue(null);

            return default(T);
        }

        public static void SetField<T>(this object o, string fieldName, T value)
        {
            if (o == null)
                return;

            var f = GetAllFields(o.GetType()).FirstOrDefault(f2 => string.Equals(f2.Name, fieldName, StringComparison.InvariantCultureIgnoreCase));
            if (f != null)
                f.SetValue(o, value);
        }

        public static T CallMethod<T>(this object o, string methodName, params object[] parameters)
        {
            if (o == null)
                return default(T);

            // Only the name is matched. For overloaded methods, the first one found (derived types
            // first) is invoked whatever its parameter list, so the arguments must fit that
            // method.
            var m = GetAllMethods(o.GetType()).FirstOrDefault(f2 => string.Equals(f2.Name, methodName, StringComparison.InvariantCultureIgnoreCase));
            if (m != null)
                return (T) m.Invoke(o, parameters);

            return default(T);
        }
    }
}
