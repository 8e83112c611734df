// Stand-in for the maker's Ralvenor.VoyagerLibrary: a pair storage kept in an XML file (<settings><setting name="...">value</setting></settings>).
namespace Ralvenor.VoyagerLibrary.Tools.Storage
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Xml;
    using ZetaAsync;

    public class PersistentXmlFilePairStorage : IPersistentPairStorage
    {
        private readonly object _thisLock = new object();
        private Dictionary<string, string> _values;
        private string _filePath;
        private bool _dirty;
        private int _storeQueued;

        public string FilePath
        {
            get => _filePath;
            set
            {
                lock (_thisLock)
                {
                    _filePath = value;
                    _values = null;
                }
            }
        }

        /// <summary>When set, each change is written to the file in the background; else only on Flush.</summary>
        public bool AsyncStore { get; set; }

        /// <summary>The pool that runs background writes (the .NET thread pool when not set).</summary>
        public ISimpleThreadPool ThreadPool { get; set; }

        public RetrieveValueDelegate ExternalValueRetriever { get; set; }

        /// <summary>Raised when the file can't be read or written; the handler decides whether to retry.</summary>
        public event EventHandler<PersistentPairStorageErrorEventArgs> Error;

        public string[] GetAllNames()
        {
            lock (_thisLock) return values().Keys.ToArray();
        }

        public void PersistValue(string name, object value)
        {
            lock (_thisLock)
            {
                if (value == null) values().Remove(name);
                else values()[name] = format(value);
                _dirty = true;
            }
            if (AsyncStore) queueStore();
        }

        public object RetrieveValue(string name) => RetrieveValue(name, null);

        public object RetrieveValue(string name, object fallBackValue)
        {
            lock (_thisLock)
            {
                if (values().TryGetValue(name, out var value)) return value;
            }
            return ExternalValueRetriever?.Invoke(name) ?? fallBackValue;
        }

        public void DeleteValue(string name)
        {
            lock (_thisLock)
            {
                _dirty |= values().Remove(name);
            }
            if (AsyncStore) queueStore();
        }

        /// <summary>Writes the pairs to the file now, if anything changed.</summary>
        public void Flush()
        {
            lock (_thisLock)
            {
                if (!_dirty || _values == null || string.IsNullOrEmpty(_filePath)) return;
                withRetries(store);
                _dirty = false;
            }
        }

        /// <summary>Drops the pairs held in memory and reads them from the file again.</summary>
        public void RefreshFromFile()
        {
            lock (_thisLock)
            {
                _values = null;
                _dirty = false;
                values();
            }
        }

        private static string format(object value) =>
            value is DateTime d ? d.ToString("o", CultureInfo.InvariantCulture) :
            value is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : value.ToString();

        private void queueStore()
        {
            if (Interlocked.Exchange(ref _storeQueued, 1) == 1) return;
            WaitCallback work = _ =>
            {
                Interlocked.Exchange(ref _storeQueued, 0);
                Flush();
            };
            var pool = ThreadPool;
            if (pool != null) pool.QueueUserWorkItem("Store " + _filePath, work);
            else System.Threading.ThreadPool.QueueUserWorkItem(work);
        }

        private Dictionary<string, string> values()
        {
            if (_values != null) return _values;
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (!string.IsNullOrEmpty(_filePath) && File.Exists(_filePath))
            {
                withRetries(() =>
                {
                    result.Clear();
                    var doc = new XmlDocument { XmlResolver = null };
                    using (var stream = new FileStream(_filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        doc.Load(stream);
                    }
                    foreach (XmlElement node in doc.SelectNodes("/settings/setting"))
                    {
                        result[node.GetAttribute("name")] = node.InnerText;
                    }
                });
            }
            return _values = result;
        }

        private void store()
        {
            var doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            var root = doc.AppendChild(doc.CreateElement("settings"));
            foreach (var pair in _values.OrderBy(p => p.Key, StringComparer.OrdinalIgnoreCase))
            {
                var node = doc.CreateElement("setting");
                node.SetAttribute("name", pair.Key);
                node.InnerText = pair.Value;
                root.AppendChild(node);
            }

            var folder = Path.GetDirectoryName(Path.GetFullPath(_filePath));
            if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
            var tempFilePath = _filePath + ".tmp";
            using (var writer = new StreamWriter(tempFilePath, false, new UTF8Encoding(false)))
            {
                doc.Save(writer);
            }
            if (File.Exists(_filePath)) File.Delete(_filePath);
            File.Move(tempFilePath, _filePath);
        }

        private void withRetries(Action action)
        {
            for (var retryCount = 0; ; ++retryCount)
            {
                try
                {
                    action();
                    return;
                }
                catch (Exception x) when (x is IOException || x is UnauthorizedAccessException || x is XmlException)
                {
                    var args = new PersistentPairStorageErrorEventArgs(x, retryCount);
                    var handler = Error;
                    if (handler == null) throw new PersistentPairStorageException($"Error accessing the settings file '{_filePath}'.", x);
                    handler(this, args);
                    switch (args.Result)
                    {
                        case CheckHandleExceptionResult.Retry:
                            Thread.Sleep(args.RetrySleepDelay);
                            break;
                        case CheckHandleExceptionResult.Ignore:
                            return;
                        default:
                            throw new PersistentPairStorageException($"Error accessing the settings file '{_filePath}'.", x);
                    }
                }
            }
        }
    }
}
