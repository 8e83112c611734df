using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using System.Text;
using Ralvenor.VoyagerLibrary.Tools;
using Ralvenor.VoyagerLibrary.Tools.Storage;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.StylesCaching
{
	/// <summary>
	/// An internal helper class not to be of outside use.
	/// </summary>
	internal static class DictionarySerializationHelper
	{
		/// <summary>
		/// Serialize the given dictionary to string.
		/// </summary>
		/// <param name="dic"></param>
		/// <returns></returns>
		public static string Serialize( StringDictionary dic )
		{
			StringBuilder result = new StringBuilder( );

			// StringDictionary stores keys in lower case, so keys come back lower-cased after a
			// round trip.
			foreach( string key in dic.Keys )
			{
				result.Append( key );
				result.Append( '=' );

				// Line breaks in values become the two characters backslash and n.
				string value = dic[key] ?? string.Empty;
				result.AppendLine( makeSingleLine( value ) );
			}

			return result.ToString( );
		}

		/// <summary>
		/// Deserialize the given dictionary from string.
		/// </summary>
		/// <param name="ser"></param>
		/// <returns></returns>
		public static StringDictionary Deserialize( string ser )
		{
			StringDictionary result = new StringDictionary( );
			// Input without any Environment.NewLine yields an empty dictionary, even if it holds a
			// single "key=value" without a line ending.
			if( !string.IsNullOrEmpty( ser ) && ser.Contains( Environment.NewLine ) )
			{
				string[] foo = ser.Split( new[] { Environment.NewLine },  StringSplitOptions.RemoveEmptyEntries );
				foreach( string line in foo )
				{
					string[] values = line.Split( new[] { '=' }, 2 );
					// Only the first '=' separates key from value; a line without '=' stores the
					// whole line as key with an empty value.
					if( values.Length < 1 || values.Length > 2 )
						throw new Exception( string.Format( "Unable to deserialize line '{0}'.", line ) );

					if( values.Length == 1 )
					{
						result[ values[ 0 ] ] = string.Empty;
					}
					else if( values.Length == 2 )
					{
						result[ values[ 0 ] ] = makeMultiLine( values[ 1 ] );
					}
				}
			}
			return result;
		}

		private static string makeSingleLine( string text )
		{
			if( string.IsNullOrEmpty( text ) )
				return text;

			// "\r\n" is replaced first so it becomes one "\n", not two; e.g. "a\r\nb" becomes
			// "a\nb", then "a\\nb".
			text = text.Replace( "\r\n", "\n" );
			text = text.Replace( "\r", "\n" );
			text = text.Replace( "\n", "\\n" );
			return text;
		}

		private static string makeMultiLine( string text )
		{
			if( string.IsNullOrEmpty( text ) )
				return text;

			// A literal backslash followed by n in the original value also turns into a line break
			// after a round trip.
			return text.Replace( @"\n", Environment.NewLine );
		}
	}
	
	/// <summary>
	/// Handles the recent select article history
	/// </summary>
	public sealed class ArticleSelectHistoryController
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="enabled"></param>
		/// <param name="prefix"></param>
		public ArticleSelectHistoryController( bool enabled, string prefix = "pageItemSelectForm" )
		{
			_enabled = enabled;
			_prefix = prefix;
		}

		private readonly bool _enabled;
		private readonly string _prefix;

		private string key
		{
			// Each prefix gets its own stored history; the default prefix gives
			// "pageItemSelectHistory_pageItemSelectForm".
			get { return string.Format( "pageItemSelectHistory_{0}", _prefix ); }
		}

		private bool _historyLoaded = false;
		private readonly List<string> _history = new List<string>( );
		/// <summary>
		/// True when memory matches storage; Save writes only when this is false.
		/// </summary>
		private bool _historySaved = true;

		/// <summary>
		/// Maximum amount of history entries saved persistently
		/// </summary>
		private const int MaxEntries = 16;

		/// <summary>
		/// Separator to generate the persistent string value
		/// </summary>
		private const string Separator = "---###---";

		/// <summary>
		/// Add url as new history item at the start of the list.
		/// </summary>
		/// <param name="url"></param>
		public void AddNewHistoryItem( string url )
		{
			if( !_enabled )
				return;

			url = normalize( url );
			if( string.IsNullOrEmpty( url ) )
				return;

			// The history is loaded before changing it, so entries already stored are kept rather
			// than replaced by the new one alone.
			checkLoadHistory( );
			// Removing first keeps each entry unique and moves a reselected entry to the front.
			RemoveHistoryItem( url );
			_history.Insert( 0, url );
			_historySaved = false;
		}

		private void RemoveHistoryItem( string url )
		{
			if( !_enabled )
				return;

			url = normalize( url );
			if( string.IsNullOrEmpty( url ) )
				return;
			
			checkLoadHistory( );
			if( _history.Remove( url ) )
			{
				_historySaved = false;
			}
		}

		/// <summary>
		/// Clear the history.
		/// </summary>
		public void Clear( )
		{
			if( !_enabled )
				return;

			checkLoadHistory( );
			if( _history.Count > 0 )
			{
				_history.Clear( );
				_historySaved = false;
			}
		}

		/// <summary>
		/// Save the current state of the history.
		/// </summary>
		public void Save( )
		{
			if( !_enabled )
				return;

			checkSaveHistory( );
		}

		/// <summary>
		/// Returns the trimmed text, or null for null, empty or whitespace-only input, which
		/// callers then ignore.
		/// </summary>
		private static string normalize( string url )
		{
			if( string.IsNullOrEmpty( url ) )
				return null;

			string result = url.Trim( );
			return !string.IsNullOrEmpty( result ) ? result : null;
		}

		private void checkLoadHistory( )
		{
			if( _historyLoaded )
				return;
			// Flags are set before loading, so a failing load is not retried and the object then
			// works from whatever was read.
			_historyLoaded = true;
			_historySaved = true;
			loadHistory( );
		}

		private void checkSaveHistory( )
		{
			if( _historySaved )
				return;
			_historySaved = true;
			saveHistory( );
		}

		private void loadHistory( )
		{
			string value = PersistanceHelper.RestoreValue( key ) as string;
			if( string.IsNullOrEmpty( value ) )
			{
				_history.Clear( );
				return;
			}

			string[ ] foo = value.Split( new[ ] { Separator }, StringSplitOptions.RemoveEmptyEntries );

			_history.Clear( );
			foreach( string h in foo )
			{
				string hh = h.Trim( );
				if( !string.IsNullOrEmpty( hh ) )
					_history.Add( hh );
			}
		}

		/// <summary>
		/// Only the first 16 entries are stored; older entries stay in memory until the object is
		/// discarded.
		/// </summary>
		private void saveHistory( )
		{
			List<string> foo = new List<string>( );
			foreach( string h in _history.Select( h => h.Trim( ) ) )
			{
				if( !string.IsNullOrEmpty( h ) )
					foo.Add( h );
				if( foo.Count >= MaxEntries )
					break;
			}
			// An entry containing the separator would be split into several entries when loaded
			// again.
			string value = string.Join( Separator, foo.ToArray( ) );
			PersistanceHelper.SaveValue( key, value );
		}
	}
}
