/*
 * Keeps a most-recently-used list of item strings and persists it through PersistanceHelper under
 * a key derived from the prefix. The list is read from storage on the first access, and every
 * later change is made only in memory and marks it unsaved. Only Save writes it back, joined by
 * the separator and cut to the first 16 entries. When the controller is disabled, every public
 * member does nothing and reports empty or false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenor.VoyagerLibrary.Tools.Storage;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.StylesCaching
{
	public sealed class PageItemSelectHistoryController
	{
		/// <summary>
		/// The limit applies only when saving, so the in-memory list can grow beyond 16 until the
		/// next load.
		/// </summary>
		const int MaxEntries = 16;
		const string Separator = "---###---";
		private readonly List<string> _history = new List<string>();
		private bool _historyLoaded;
		/// <summary>
		/// Starts true so that Save before any load or change writes nothing.
		/// </summary>
		private bool _historySaved = true;
		private readonly bool _enabled;
		private readonly string _prefix;

		public PageItemSelectHistoryController(bool enabled, string prefix = "pageItemSelectForm")
		{
			_enabled = enabled;
			_prefix = prefix;
		}

		private string key
		{
			// With the default prefix this gives "pageItemSelectHistory_pageItemSelectForm".
			get { return String.Format("pageItemSelectHistory_{0}", _prefix); }
		}

		public bool HasHistory
		{
			get { return GetOrderedHistory().Length > 0; }
		}

		public string[] GetOrderedHistory()
		{
			if (!_enabled)
			{
				return new string[] {};
			}
			checkLoadHistory();
			// Returns a copy, so callers cannot change the internal list.
			var result = _history.ToArray();
			return result;
		}

		public void AddNewHistoryItem(string url)
		{
			if (!_enabled)
			{
				return;
			}

			url = normalize(url);
			if (string.IsNullOrEmpty(url))
			{
				return;
			}

			checkLoadHistory();

			// Removing before inserting moves an existing entry to the front instead of
			// duplicating it: adding "a" to [b, a] gives [a, b].
			RemoveHistoryItem(url);
			_history.Insert(0, url);

			_historySaved = false;
		}

		public void RemoveHistoryItem(string url)
		{
			if (!_enabled)
			{
				return;
			}

			url = normalize(url);
			if (string.IsNullOrEmpty(url))
			{
				return;
			}

			checkLoadHistory();
			if (_history.Remove(url))
			{
				_historySaved = false;
			}
		}

		public void Clear()
		{
			if (!_enabled)
			{
				return;
			}

			checkLoadHistory();
			if (_history.Count > 0)
			{
				_history.Clear();
				_historySaved = false;
			}
		}

		public void Save()
		{
			if (!_enabled)
			{
				return;
			}

			checkSaveHistory();
		}

		/// <summary>
		/// Returns the trimmed text, or null for null, empty or whitespace-only input, which
		/// callers then ignore.
		/// </summary>
		private static string normalize(string url)
		{
			if (string.IsNullOrEmpty(url))
			{
				return null;
			}
			var result = url.Trim();
			if (string.IsNullOrEmpty(result))
			{
				return null;
			}
			return result;
		}

		public bool HasMatchingHistory(PageItemSelectionCacheManager selectionCacheManager, string[] validArticleStyleName)
		{
			if (!_enabled)
			{
				return false;
			}
			var history = GetOrderedHistory();
			if (history.Length <= 0)
			{
				return false;
			}

			// Each stored string is turned back into an element; null results never match. Article
			// styles count only when IsLruCapable, while other kinds always count, and names are
			// compared case-insensitively against each allowed name.
			var styles = history.Select(selectionCacheManager.DeserializeFromString);
			return styles.Any(
				style => validArticleStyleName.Any(v => (null != style) && (
						//articles
						(null != style.ArticleStyle && style.ArticleStyle.IsLruCapable) ||
						//everything else (databases, forms, etc...)
						null == style.ArticleStyle
					) && String.Compare(style.Name, v, StringComparison.InvariantCultureIgnoreCase) == 0
));
		}

		private void checkLoadHistory()
		{
			if (!_historyLoaded)
			{
				_historyLoaded = true;
				// Freshly loaded data equals what is stored, so nothing is pending.
				_historySaved = true;
				loadHistory();
			}
		}

		private void checkSaveHistory()
		{
			if (!_historySaved)
			{
				_historySaved = true;
				saveHistory();
			}
		}

		private void loadHistory()
		{
			var entryList = PersistanceHelper.RestoreValue(key) as string;
			if (string.IsNullOrEmpty(entryList))
			{
				_history.Clear();
				return;
			}

			// Empty pieces are dropped, and entries are trimmed before they are added.
			var entries = entryList.Split(new[] { Separator }, StringSplitOptions.RemoveEmptyEntries);
			_history.Clear();
			foreach (var entry in entries)
			{
				var e = entry.Trim();
				if (!string.IsNullOrEmpty(e))
				{
					_history.Add(e);
				}
			}
		}

		private void saveHistory()
		{
			var list = new List<string>();
			foreach (var entry in _history.Select(h => h.Trim()))
			{
				if (!string.IsNullOrEmpty(entry))
				{
					list.Add(entry);
				}
				// Checked after each add, so the loop stops once 16 non-blank entries are kept;
				// skipped blanks do not count toward the limit.
				if (list.Count >= MaxEntries)
				{
					break;
				}
			}
			var str = string.Join(Separator, list.ToArray());
			PersistanceHelper.SaveValue(key, str);
		}
	}
}
