/*
 * Attaches an event handler that reaches its listener only through a weak reference, so the event
 * source does not keep the listener alive. Register wraps the listener in a WeakEventHandler,
 * builds a forwarder delegate and hands it to the caller's registerEvent delegate. Each time the
 * event fires, the forwarder looks up the listener and either calls forwarderAction with it or,
 * once the listener has been collected, runs the stored deregistration. Deregister runs that
 * stored code at most once and may also be called directly. The generic class repeats these steps
 * for EventHandler<TEventArgs> using the same internal fields.
 */
using System;

namespace NorvoFen.RuntimeBase.Sys.Events
{
    /// <summary>
    ///  A weak event handler is a generic event handler that includes cleanup code to deregister
    ///  itself from an event automatically when the listener object has been garbage collected.
    /// </summary>
    public sealed class WeakEventHandler
    {
        /// <summary>
        /// Weak, so the forwarder held by the event source does not keep the listener reachable.
        /// </summary>
        internal readonly WeakReference ListeningReference;
        /// <summary>
        /// Set when the forwarder is built and reset to null by Deregister, so detaching happens
        /// only once.
        /// </summary>
        internal ZetaAction? DeregisterCode;

        internal WeakEventHandler(object listeningObject)
        {
            ListeningReference = new WeakReference(listeningObject);
        }

        /// <summary>
        /// The returned handler lets the caller detach early; otherwise detaching waits until an
        /// event fires after the listener has been collected.
        /// </summary>
        public static WeakEventHandler Register<TEventSource, TEventListener>(
            TEventSource senderObject,
            ZetaAction<TEventSource, EventHandler> registerEvent,
            ZetaAction<TEventSource, EventHandler> deregisterEvent,
            TEventListener listeningObject,
            ZetaAction<TEventListener, object?, EventArgs> forwarderAction
            )
            where TEventSource : class
            where TEventListener : class
        {
            if (senderObject is null)
            {
                throw new ArgumentNullException(nameof(senderObject));
            }

            if (listeningObject is null)
            {
                throw new ArgumentNullException(nameof(listeningObject));
            }

            VerifyDelegate(registerEvent, nameof(registerEvent));
            VerifyDelegate(deregisterEvent, nameof(deregisterEvent));
            VerifyDelegate(forwarderAction, nameof(forwarderAction));

            // The forwarder must exist before registerEvent attaches it, and DeregisterCode must
            // capture that same delegate instance so it detaches exactly what was attached.
            var weh = new WeakEventHandler(listeningObject);
            var wehDelegate = weh.makeDeregisterCodeAndWeakEventHandler(
                senderObject, deregisterEvent, forwarderAction);

            registerEvent(senderObject, wehDelegate);
            return weh;
        }

        internal static void VerifyDelegate(Delegate d, string parameterName)
        {
            if (d is null)
            {
                throw new ArgumentNullException(parameterName);
            }

            // A delegate to an instance method holds its target strongly. The source holds the
            // forwarder, which captures these delegates, so such a target would stay reachable as
            // long as the source.
            if (!d.Method.IsStatic)
            {
                throw new ArgumentException(NorvoFen.RuntimeBase.Properties.Resources.WeakEventHandler_VerifyDelegate_MustBeStatic,
                    parameterName);
            }
        }

        private EventHandler makeDeregisterCodeAndWeakEventHandler<TEventSource, TEventListener>(
            TEventSource senderObject,
            ZetaAction<TEventSource, EventHandler> deregisterEvent,
            ZetaAction<TEventListener, object?, EventArgs> forwarderAction)
            where TEventSource : class
            where TEventListener : class
        {
            EventHandler? forwarder = null;
            // The lambda captures the variable rather than its current null value, so it uses the
            // forwarder assigned in the next statement.
            DeregisterCode = () => deregisterEvent(senderObject, forwarder!);

            forwarder = (object? sender, EventArgs args) =>
            {
                // Target becomes null once the listener has been garbage collected.
                var target = (TEventListener?)ListeningReference.Target;

                if (target is not null)
                {
                    forwarderAction(target, sender, args);
                }
                else
                {
                    // Detaches from the source, and this event goes nowhere.
                    Deregister();
                }
            };
            return forwarder;
        }

        /// <summary>
        /// A repeated call, or one after automatic detaching, does nothing because DeregisterCode
        /// is then null.
        /// </summary>
        public void Deregister()
        {
            if (DeregisterCode is not null)
            {
                DeregisterCode();
                DeregisterCode = null;
            }
        }
    }

    /// <summary>
    /// Same pattern for events typed as EventHandler&lt;TEventArgs&gt;, working on a non-generic
    /// WeakEventHandler instance through its internal fields.
    /// </summary>
    public static class WeakEventHandler<TEventArgs> where TEventArgs : EventArgs
    {
        public static WeakEventHandler Register<TEventSource, TEventListener>(
            TEventSource senderObject,
            ZetaAction<TEventSource, EventHandler<TEventArgs>> registerEvent,
            ZetaAction<TEventSource, EventHandler<TEventArgs>> deregisterEvent,
            TEventListener listeningObject,
            ZetaAction<TEventListener, object?, TEventArgs> forwarderAction)
            where TEventSource : class
            where TEventListener : class
        {
            if (senderObject is null)
            {
                throw new ArgumentNullException(nameof(senderObject));
            }

            if (listeningObject is null)
            {
                throw new ArgumentNullException(nameof(listeningObject));
            }

            WeakEventHandler.VerifyDelegate(registerEvent, nameof(registerEvent));
            WeakEventHandler.VerifyDelegate(deregisterEvent, nameof(deregisterEvent));
            WeakEventHandler.VerifyDelegate(forwarderAction, nameof(forwarderAction));

            var weh = new WeakEventHandler(listeningObject);
            var wehDelegate = MakeDeregisterCodeAndWeakEventHandler<TEventSource, TEventListener>(weh,
                senderObject, deregisterEvent, forwarderAction);

            registerEvent(senderObject, wehDelegate);
            return weh;
        }

        private static EventHandler<TEventArgs> MakeDeregisterCodeAndWeakEventHandler<TEventSource, TEventListener>(
            WeakEventHandler weh,
            TEventSource senderObject,
            ZetaAction<TEventSource, EventHandler<TEventArgs>> deregisterEvent,
            ZetaAction<TEventListener, object?, TEventArgs> forwarderAction)
            where TEventSource : class
            where TEventListener : class
        {
            EventHandler<TEventArgs>? forwarder = null;
            weh.DeregisterCode = () => deregisterEvent(senderObject, forwarder!);

            forwarder = (sender, args) =>
            {
                var target = (TEventListener?)weh.ListeningReference.Target;

                if (target is not null)
                {
                    forwarderAction(target, sender, args);
                }
                else
                {
                    weh.Deregister();
                }
            };
            return forwarder;
        }
    }

}
