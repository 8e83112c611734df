/*
 * Builds a cache key by hashing each part's ToString with SHA-256 and joining the 64-character
 * uppercase hex digests with '#'. A null first part hashes like an empty string, while null later
 * parts are skipped, so MakeKey(a, null, b) equals MakeKey(a, b).
 */
using System;
using System.Security.Cryptography;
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
			// A SHA-256 digest of the value's text keeps each part short and distinct values apart.
			using ( SHA256 sha = SHA256.Create() )
			{
				return BitConverter.ToString( sha.ComputeHash( Encoding.UTF8.GetBytes( ( k != null ? k.ToString() : null ) ?? string.Empty ) ) ).Replace( "-", string.Empty );
			}
		}
	}
}
