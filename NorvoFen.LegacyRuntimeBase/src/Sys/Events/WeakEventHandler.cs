/*
 * Lets a listener handle an event of a source object while being held only through a
 * WeakReference, so the subscription alone does not keep the listener alive. Register checks its
 * arguments, wraps the listener in a WeakEventHandler, builds the handler delegate together with
 * its matching unsubscribe action, and passes the handler to registerEvent. On each event the
 * handler reads the weak reference: a live listener receives the call through forwarderAction,
 * while a collected one triggers Deregister, which unsubscribes from the source once.
 * WeakEventHandler<TEventArgs> does the same for EventHandler<TEventArgs>, filling the internal
 * fields of a WeakEventHandler from outside.
 */
using System;

namespace NorvoFen.LegacyRuntimeBase.Sys.Events
{
	public sealed class WeakEventHandler
	{
		/// <summary>
		/// The only reference to the listener; its Target becomes null once the listener has been
		/// collected.
		/// </summary>
		internal readonly WeakReference ListeningReference;
		/// <summary>
		/// Removes the handler from the source; set during registration and cleared by Deregister
		/// so that it runs at most once.
		/// </summary>
		internal ZetaAction DeregisterCode;

		internal WeakEventHandler (object listeningObject)
		{
			ListeningReference = new WeakReference (listeningObject);
		}

		/// <summary>
		/// Subscribes listeningObject to an EventHandler event of senderObject. The caller supplies
		/// subscribing, unsubscribing and forwarding as delegates to static methods; forwarding
		/// receives the live listener, the sender and the args. The returned WeakEventHandler lets
		/// the caller unsubscribe early through Deregister.
		/// </summary>
		public static WeakEventHandler Register<TEventSource, TEventListener> (TEventSource senderObject,
		                                                                       ZetaAction
		                                                                       	<TEventSource, EventHandler>
		                                                                       	registerEvent,
		                                                                       ZetaAction
		                                                                       	<TEventSource, EventHandler>
		                                                                       	deregisterEvent,
		                                                                       TEventListener listeningObject,
		                                                                       ZetaAction<TEventListener, object,
		                                                                         EventArgs> forwarderAction)
			where TEventSource : class
			where TEventListener : class
		{
			if (senderObject == null)
				throw new ArgumentNullException ("senderObject");
			if (listeningObject == null)
				throw new ArgumentNullException ("listeningObject");
			VerifyDelegate (registerEvent, "registerEvent");
			VerifyDelegate (deregisterEvent, "deregisterEvent");
			VerifyDelegate (forwarderAction, "forwarderAction");
			WeakEventHandler weh = new WeakEventHandler (listeningObject);
			EventHandler weakEventHandlerCode =
				weh.MakeDeregisterCodeAndWeakEventHandler (senderObject, deregisterEvent,
				                                           forwarderAction);
			// hook up
			registerEvent (senderObject, weakEventHandlerCode);
			return weh;
		}

		/// <summary>
		/// Rejects a null delegate and any delegate whose method is an instance method. The handler
		/// built here stays reachable from the event source, and a delegate bound to an instance
		/// keeps that instance reachable, which for a delegate bound to the listener would stop it
		/// from ever being collected.
		/// </summary>
		internal static void VerifyDelegate (Delegate d, string parameterName)
		{
			if (d == null)
				throw new ArgumentNullException (parameterName);
			if (!d.Method.IsStatic)
				throw new ArgumentException (LegacyRuntimeBase.Properties.Resources.WeakEventHandler_VerifyDelegate_MustBeStatic,
				                             parameterName);
		}

		/// <summary>
		/// weakEventHandlerCode is declared and set to null first so the unsubscribe closure can
		/// refer to it; the closure reads the variable when it runs, by which time it holds the
		/// finished handler. The handler captures this instance, not the listener.
		/// </summary>
		private EventHandler MakeDeregisterCodeAndWeakEventHandler<TEventSource, TEventListener>
			(TEventSource senderObject,
			 ZetaAction<TEventSource, EventHandler> deregisterEvent,
			 ZetaAction<TEventListener, object, EventArgs>
			 	forwarderAction)
			where TEventSource : class
			where TEventListener : class
		{
			EventHandler weakEventHandlerCode = null;
			DeregisterCode = new ZetaAction (() => deregisterEvent (senderObject, weakEventHandlerCode));

			weakEventHandlerCode = (sender, args) =>
			       	{
			       		// Null here means the listener was collected; casting a null reference
			       		// succeeds.
			       		var oo = (TEventListener) ListeningReference.Target;
			       		if (oo != null)
			       			forwarderAction (oo, sender, args);
			       		else
			       			Deregister ();
			       	};
			return weakEventHandlerCode;
		}

		/// <summary>
		/// The first call unsubscribes and clears DeregisterCode; later calls, including those from
		/// further events, do nothing.
		/// </summary>
		public void Deregister ()
		{
			// this method could be called more than once
			if (DeregisterCode != null)
			{
				DeregisterCode ();
				DeregisterCode = null;
			}
		}
	}


	/// <summary>
	/// Same scheme as WeakEventHandler.Register for events typed EventHandler&lt;TEventArgs&gt;,
	/// reusing WeakEventHandler for its state and VerifyDelegate for argument checks.
	/// </summary>
	public static class WeakEventHandler<TEventArgs> where TEventArgs : EventArgs
	{
		public static WeakEventHandler Register<TEventSource, TEventListener> (TEventSource senderObject,
		                                                                        ZetaAction
		                                                                        	<TEventSource, EventHandler<TEventArgs>>
		                                                                        	registerEvent,
		                                                                        ZetaAction
		                                                                        	<TEventSource, EventHandler<TEventArgs>>
		                                                                        	deregisterEvent,
		                                                                        TEventListener listeningObject,
		                                                                        ZetaAction<TEventListener, object,
		                                                                          TEventArgs> forwarderAction)
			where TEventSource : class
			where TEventListener : class
		{
			if (senderObject == null)
				throw new ArgumentNullException ("senderObject");
			if (listeningObject == null)
				throw new ArgumentNullException ("listeningObject");
			WeakEventHandler.VerifyDelegate (registerEvent, "registerEvent");
			WeakEventHandler.VerifyDelegate (deregisterEvent, "deregisterEvent");
			WeakEventHandler.VerifyDelegate (forwarderAction, "forwarderAction");
			WeakEventHandler weh = new WeakEventHandler (listeningObject);
			EventHandler<TEventArgs> weakEventHandlerCode =
				MakeDeregisterCodeAndWeakEventHandler (weh, senderObject, deregisterEvent,
				                                       forwarderAction);
			// hook up
			registerEvent (senderObject, weakEventHandlerCode);
			return weh;
		}

		private static EventHandler<TEventArgs> MakeDeregisterCodeAndWeakEventHandler<TEventSource, TEventListener>
			(WeakEventHandler weh,
			 TEventSource senderObject,
			 ZetaAction<TEventSource, EventHandler<TEventArgs>> deregisterEvent,
			 ZetaAction<TEventListener, object, TEventArgs>
			 	forwarderAction)
			where TEventSource : class
			where TEventListener : class
		{
			// when we deregister the event we do not have to be weak viva-a-vis senderObject as
			// both the registration and deregistration of the event are handled by the same object
			EventHandler<TEventArgs> weakEventHandlerCode = null;
			// The closure reads weakEventHandlerCode when it runs, so it unsubscribes the same
			// delegate that registerEvent receives.
			weh.DeregisterCode = new ZetaAction (() => deregisterEvent (senderObject, weakEventHandlerCode));

			weakEventHandlerCode = (sender, args) =>
			                                                	{
			                                                		var oo =
			                                                			(TEventListener) weh.ListeningReference.Target;
			                                                		// Forwards to the live listener, or unsubscribes
			                                                		// through weh once the listener has been collected.
			                                                		if (oo != null)
			                                                			forwarderAction (oo, sender, args);
			                                                		else
			                                                			weh.Deregister ();
			                                                	};
			return weakEventHandlerCode;
		}
	}
}
