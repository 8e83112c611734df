/*
 * Reads a typed value from a string-keyed object dictionary, returning the fallback for a missing
 * key and handling DBNull by target type. UnboxT<T> builds one converter per T on first use and
 * keeps it in a static field. Reference types and nullable value types turn DBNull into null, and
 * plain value types throw InvalidCastException on it. All conversions are plain casts, so a boxed
 * int read as long throws.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.Helper;

public static class DictionaryAndPingPairExtensions
{

    #region Neuer Dictionary-Wert-Accessor

    public static T? Value<T>(this Dictionary<string, object> dic, string key, T? fallback = default)
    {
        // Only a missing key returns the fallback; a key holding DBNull goes through the
        // converter.
        if (!dic.TryGetValue(key, out var v))
        {
            return fallback;
        }

        return UnboxT<T>.Unbox(v);
    }

    //https://stackoverflow.com/questions/5272720/safely-unboxing-nullable-types
    private static class UnboxT<T>
    {
        /// <summary>
        /// Initialized once per closed type T, so the reflection work in Create runs only once per
        /// type.
        /// </summary>
        internal static readonly Converter<object, T> Unbox = Create(typeof(T));

        private static Converter<object, T> Create(Type type)
        {
            if (type.IsValueType)
            {
                // For T = int?, NullableField<int> is bound through reflection, because T can't be
                // constrained to struct in this class.
                if (type is { IsGenericType: true, IsGenericTypeDefinition: false } && typeof(Nullable<>) == type.GetGenericTypeDefinition())
                {
                    var dm = typeof(Converter<object, T>);
                    var mi = typeof(UnboxT<T>).GetMethod(nameof(NullableField),
                        BindingFlags.Static | BindingFlags.NonPublic)?.MakeGenericMethod(type.GetGenericArguments()[0]);
                    if (mi == null)
                    {
                        throw new InvalidOperationException();
                    }

                    // NullableField<TElem> returns TElem?, which is T here, so it matches
                    // Converter<object, T>.
                    return (Converter<object, T>)Delegate.CreateDelegate(dm, mi);
                }

                return ValueField;
            }

            return ReferenceField;
        }

        private static T? ReferenceField(object? value)
        {
            return DBNull.Value != value ? (T?)value : default;
        }

        private static T? ValueField(object? value)
        {
            if (DBNull.Value == value)
            {
                // A plain value type has no null to return, so DBNull fails with a hint to use the
                // nullable type.
                throw new InvalidCastException($"Cannot cast DBNull.Value to type „{typeof(T)}“. Please use a nullable type.");
            }

            return (T?)value;
        }

        private static TElem? NullableField<TElem>(object? value)
            where TElem : struct
        {
            return DBNull.Value != value ? (TElem?)value : null;
        }
    }

    #endregion
}
