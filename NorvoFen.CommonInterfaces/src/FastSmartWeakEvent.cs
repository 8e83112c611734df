using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace NorvoFen.CommonInterfaces
{
    /// <summary>
    /// An event that holds the objects of its handlers weakly, so a long-lived publisher (a web
    /// project, the host) does not keep its subscribers alive: a handler whose object has been
    /// collected is dropped. Static handlers and lambdas are held strongly, since nothing else
    /// keeps a lambda's closure alive.
    /// </summary>
    public sealed class FastSmartWeakEvent<T> where T : Delegate
    {
        private readonly List<Entry> _entries = new List<Entry>();

        public bool IsEmpty
        {
            get
            {
                lock (_entries)
                {
                    _entries.RemoveAll(entry => !entry.IsAlive);
                    return _entries.Count == 0;
                }
            }
        }

        public void Add(T handler)
        {
            if (handler == null)
            {
                return;
            }

            lock (_entries)
            {
                foreach (var single in handler.GetInvocationList())
                {
                    _entries.Add(new Entry(single));
                }
            }
        }

        /// <summary>
        /// Removes one subscription of each method and object in handler, like -= on an event.
        /// </summary>
        public void Remove(T handler)
        {
            if (handler == null)
            {
                return;
            }

            lock (_entries)
            {
                foreach (var single in handler.GetInvocationList())
                {
                    var index = _entries.FindLastIndex(
                        entry => entry.Method == single.Method && ReferenceEquals(entry.Target, single.Target));
                    if (index >= 0)
                    {
                        _entries.RemoveAt(index);
                    }
                }
            }
        }

        /// <summary>
        /// Calls the live handlers in the order they were added. An exception from a handler
        /// reaches the caller as it was thrown, and the handlers after it are not called.
        /// </summary>
        public void Raise(object sender, EventArgs e)
        {
            var calls = new List<KeyValuePair<object, MethodInfo>>();
            lock (_entries)
            {
                _entries.RemoveAll(entry => !entry.IsAlive);
                foreach (var entry in _entries)
                {
                    var target = entry.Target;
                    if (target != null || entry.Method.IsStatic)
                    {
                        calls.Add(new KeyValuePair<object, MethodInfo>(target, entry.Method));
                    }
                }
            }

            foreach (var call in calls)
            {
                try
                {
                    call.Value.Invoke(call.Key, new[] { sender, e });
                }
                catch (TargetInvocationException exception) when (exception.InnerException != null)
                {
                    ExceptionDispatchInfo.Capture(exception.InnerException).Throw();
                }
            }
        }

        private sealed class Entry
        {
            private readonly object _strongTarget;
            private readonly WeakReference _weakTarget;

            public Entry(Delegate handler)
            {
                Method = handler.Method;
                var target = handler.Target;
                if (target == null || target.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false))
                {
                    _strongTarget = target;
                }
                else
                {
                    _weakTarget = new WeakReference(target);
                }
            }

            public MethodInfo Method { get; }

            public object Target
            {
                get { return _weakTarget == null ? _strongTarget : _weakTarget.Target; }
            }

            public bool IsAlive
            {
                get { return _weakTarget == null || _weakTarget.IsAlive; }
            }
        }
    }
}
