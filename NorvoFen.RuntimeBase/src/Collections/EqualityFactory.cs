/*
 * Wraps an equality delegate into an IEqualityComparer<T>. Equality comes from the delegate, while
 * hash codes come from EqualityComparer<T>.Default, so hash-based collections only compare items
 * whose default hash codes coincide.
 */
using System;
using System.Collections.Generic;

namespace NorvoFen.RuntimeBase.Collections
{
	public static class EqualityFactory
	{
		public static IEqualityComparer<T> Create<T>( Func<T, T, bool> del )
		{
			return new Impl<T>( del );
		}

		private sealed class Impl<T> : IEqualityComparer<T>
		{
			private Func<T, T, bool> _equalityFunc;

			private readonly EqualityComparer<T> _comp;

			public Impl( Func<T, T, bool> del )
			{
				_equalityFunc = del;
				_comp = EqualityComparer<T>.Default;
			}

			bool IEqualityComparer<T>.Equals( T left, T right )
			{
				return _equalityFunc( left, right );
			}

			int IEqualityComparer<T>.GetHashCode( T value )
			{
				return _comp.GetHashCode( value );
			}
		}
	}
}
