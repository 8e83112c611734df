// Stand-in for SQLiteNetExtensions (relations on sqlite-net): compares rows by identity, so that a row met twice in one call is handled once (own helper of this stand-in).
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace SQLiteNetExtensions.Extensions
{
    internal sealed class ReferenceComparer : IEqualityComparer<object>
    {
        public static readonly ReferenceComparer Instance = new ReferenceComparer();

        bool IEqualityComparer<object>.Equals(object x, object y) => ReferenceEquals(x, y);

        int IEqualityComparer<object>.GetHashCode(object obj) => RuntimeHelpers.GetHashCode(obj);
    }
}
