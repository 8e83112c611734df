/*
 * Keeps an in-memory list of history strings with the most recent first, persisted through
 * PersistanceHelper under a key built from the prefix. The list is loaded from storage on its
 * first use. Each change marks it unsaved, and Save writes it back only when something changed,
 * keeping at most 16 entries joined by a separator. When the controller is disabled, every public
 * member returns empty or false, or does nothing, without touching storage.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.StylesCaching
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Ralvenor.VoyagerLibrary.Tools.Storage;

    public sealed class PageItemSelectHistoryController
    {
        private const int MaxEntries = 16;
        private const string Separator = "---###---";
        private readonly bool _enabled;
        private readonly string _prefix;

        private readonly List<string> _history = new List<string>();
        private bool _historyLoaded;
        /// <summary>
        /// This starts true because a list that has not been loaded has nothing to write.
        /// </summary>
        private bool _historySaved = true;

        public PageItemSelectHistoryController(bool enabled, string prefix = "pageItemSelectForm")
        {
            _enabled = enabled;
            _prefix = prefix;
        }

        private string key
        {
            // For example, the default prefix gives the key
            // "pageItemSelectHistory_pageItemSelectForm".
            get { return string.Format("pageItemSelectHistory_{0}", _prefix); }
        }

        public bool HasHistory
        {
            get { return GetOrderedHistory().Length > 0; }
        }

        public string[] GetOrderedHistory()
        {
            if (!_enabled)
            {
                return new string[0];
            }

            checkLoadHistory();
            return _history.ToArray();
        }

        public void AddNewHistoryItem(string url)
        {
            if (!_enabled)
                return;

            url = normalize(url);
            if (string.IsNullOrEmpty(url))
                return;

            checkLoadHistory();
            // Removing the entry before inserting it moves an existing entry to the front instead
            // of duplicating it. For example, adding b to [a, b, c] gives [b, a, c]. The in-memory
            // list is not capped; only saving trims it.
            RemoveHistoryItem(url);
            _history.Insert(0, url);
            _historySaved = false;
        }

        public void RemoveHistoryItem(string url)
        {
            if (!_enabled)
                return;

            url = normalize(url);
            if (string.IsNullOrEmpty(url))
                return;

            checkLoadHistory();
            // The match is exact and case-sensitive on the trimmed string.
            if (_history.Remove(url))
            {
                _historySaved = false;
            }
        }

        public void Clear()
        {
            if (!_enabled)
                return;

            checkLoadHistory();
            // An already empty list is not marked unsaved.
            if (_history.Count > 0)
            {
                _history.Clear();
                _historySaved = false;
            }
        }

        public void Save()
        {
            if (!_enabled)
                return;

            checkSaveHistory();
        }

        private static string normalize(string url)
        {
            if (string.IsNullOrEmpty(url))
                return null;

            var result = url.Trim();
            // Whitespace-only input becomes null, so callers ignore it.
            return !string.IsNullOrEmpty(result) ? result : null;
        }

        public bool HasMatchingHistory(
                    PageItemSelectionCacheManager selectionCacheManager,
                    string[] validArticleStyleName)
        {
            if (!_enabled)
                return false;

            var hist = GetOrderedHistory();
            if (hist.Length <= 0)
                return false;

            // Each entry is turned back into an element by the cache manager, and entries that
            // come back null are skipped. An entry matches when its Name equals any valid name,
            // ignoring case, and it either is not an article style or is an LRU-capable one.
            var result = hist
                .Select(selectionCacheManager.DeserializeFromString)
                .Any(style => validArticleStyleName.Any(v =>
                    style != null &&
                    ((style.ArticleStyle != null && style.ArticleStyle.IsLruCapable) || style.ArticleStyle == null) &&
                    string.Compare(style.Name, v, StringComparison.InvariantCultureIgnoreCase) == 0));
            return result;
        }

        private void checkLoadHistory()
        {
            if (_historyLoaded)
                return;

            _historyLoaded = true;
            // Both flags are set before loading, so a freshly loaded list counts as saved and the
            // load is attempted only once.
            _historySaved = true;
            loadHistory();
        }

        private void checkSaveHistory()
        {
            if (_historySaved)
                return;

            // The flag is set before writing, so nothing is written again until the next change.
            _historySaved = true;
            saveHistory();
        }

        private void loadHistory()
        {
            var orderedStyles = PersistanceHelper.RestoreValue(key) as string;
            if (string.IsNullOrEmpty(orderedStyles))
            {
                _history.Clear();
                return;
            }

            // The split drops empty pieces. Each remaining piece is trimmed, and pieces that are
            // blank after trimming are discarded too.
            var orderedStylesEncoded = orderedStyles.Split(
                new[] { Separator },
                StringSplitOptions.RemoveEmptyEntries);

            _history.Clear();

            foreach (var oStyle in orderedStylesEncoded)
            {
                var style = oStyle.Trim();
                if (!string.IsNullOrEmpty(style))
                {
                    _history.Add(style);
                }
            }
        }

        private void saveHistory()
        {
            var summedStyle = new List<string>();

            var cleaned = _history.Select(h => h.Trim());
            foreach (var h in cleaned)
            {
                if (!string.IsNullOrEmpty(h))
                    summedStyle.Add(h);
                // The count is checked after each addition, so the 16 most recent non-blank
                // entries are kept, because index 0 is the newest.
                if (summedStyle.Count >= MaxEntries)
                    break;
            }

            var styleList = string.Join(Separator, summedStyle.ToArray());

            PersistanceHelper.SaveValue(key, styleList);
        }
    }
}
