using System.Text;
using MoreLinq;

namespace NorvoFen.RuntimeBase.Caching
{
	public static class MemCacheHelper
	{
		private const string Sep = "#";
		public static string MakeKey( object k1, params object[] k2 )
		{
			StringBuilder sb = new StringBuilder();
			sb.Append( prepareRawKey( k1 ) );
			k2.ForEach( k =>
			{
				// Null extra parts are skipped, so (a, null, b) and (a, b) give the same key.
				if ( k != null )
				{
					sb.Append( Sep );
					sb.Append( prepareRawKey( k ) );
				}
			} );

			return sb.ToString();
		}

		private static string prepareRawKey( object k )
		{
			// string.GetHashCode is randomized per process, so keys hold only within one run and
			// distinct values can collide.
			return ( ( k != null ? k.ToString() : null ) ?? string.Empty ).GetHashCode().ToString( System.Globalization.CultureInfo.InvariantCulture );
		}
	}
}
