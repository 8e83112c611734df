using System;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.RuntimeBase.ThreadPooling;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;
using TordaLor.ClientRuntime;
using Ralvenor.VoyagerLibrary.Tools;

namespace NorvoFen.RuntimeBusinessLogic.Publishing
{
	/// <summary>
	/// This class has the task to fetch the URL setting from a producer hosting
	/// server so the main project can be moved and uploaded without any further
	/// configuration.
	/// It is done automatically in some cases.
	/// </summary>
	public class ProducerHostingServerInformationFetcher
	{
		private readonly PublishEngineManager _pem;
		private readonly WebProject _project;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="project">the main project</param>
		public ProducerHostingServerInformationFetcher( WebProject project )
		{
			_pem = null;
			_project = project;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="pem"></param>
		/// <param name="project"></param>
		public ProducerHostingServerInformationFetcher( PublishEngineManager pem, WebProject project )
		{
			_pem = pem;
			_project = project;
		}

		/// <summary>
		/// Perform the fetching asynchronously
		/// </summary>
		public void FetchAsynchronously( )
		{
			// The work item runs on a pool thread, so any exception or settings write happens off
			// the caller's thread and nothing is returned to it.
			ThreadPoolManager.Instance.QueueWorkItem(
				delegate
				{
					FetchSynchronously( );
				}
			);
		}

		/// <summary>
		/// Perform the fetching synchronously
		/// </summary>
		public void FetchSynchronously( )
		{
			// Only a loaded project using the producer hosting protocol is touched; every other
			// case returns without reading or writing settings.
			if( _project == null || !_project.IsLoaded )
				return;

			WebPublishingServer wps = _project.SettingsPublishing.PublishingServer;
			if( wps == null )
				return;
			if( wps.WebPublishingProtocol != WebPublishingProtocolType.ProducerHosting )
				return;

			// this ensures new updated settings being loaded
			_project.SettingsGeneral.Load( );

			// A null or empty result means the fetch failed or the server gave no address, and the
			// stored address is then left unchanged.
			string url
				= doFetchSynchronously( );

			if( string.IsNullOrEmpty( url ) )
				return;

			// The address is compared without regard to case, so a URL differing only in letter
			// case does not trigger a write.
			if( !string.IsNullOrEmpty( _project.SettingsGeneral.WwwAddress )
			&& _project.SettingsGeneral.WwwAddress.EqualsNoCase( url ) )
				return;

			// just to make sure we have the latest version
			_project.SettingsGeneral.Load( );

			// set the new value
			_project.SettingsGeneral.WwwAddress = url;

			// store to disk again
			_project.SettingsGeneral.Store( );
		}

		/// <summary>
		/// Returns the server's public root URL, or null if the call threw; exceptions are logged
		/// as warnings and never reach the caller.
		/// </summary>
		private string doFetchSynchronously( )
		{
			DummyPublishEnvironment env = new DummyPublishEnvironment( );

			// An engine manager passed to the constructor is borrowed and left open; only one
			// created here is disposed in the finally block.
			PublishEngineManager pem = _pem;
			bool createdEngineLocal = false;
			if( pem == null )
			{
				pem = new PublishEngineManager( _project, env, env );
				createdEngineLocal = true;
			}

			try
			{
				// The cast assumes the hosting protocol yields a HostingClientEngine; a different
				// engine throws here, outside the inner catch, so the exception reaches the
				// caller.
				HostingClientEngine engine = (HostingClientEngine)pem.GetPublishingEngineImplementation( );

				try
				{
					ServerInformation serverInfo = engine.GetServerInformation( );
					return serverInfo.PublicRootUrl;
				}
				catch( Exception ex )  // not nice
				{
					LogCentral.Current.LogWarn( "Ignoring exception during producer hosting URL fetching.", ex );
					return null;
				}
			}
			finally
			{
				if( createdEngineLocal )
					pem.CheckDispose( );
			}
		}

		/// <summary>
		/// Simple object suitable for app-independet online publishing.
		/// </summary>
		private class DummyPublishEnvironment :
			IRenderGui,
			NorvoFen.RuntimeBase.Logging.IProgressLogTarget,
			NorvoFen.CommonInterfaces.ILogTarget,
			IPublishEvents
		{
			#region IPublishEvents Members

			/// <exclude />
			public void OnPublishing( PublishingEventArgs args )
			{
				// ignore
			}

			/// <exclude />
			public void OnPublished( PublishedEventArgs args )
			{
				// ignore
			}

			#endregion

			/// <summary>
			/// Writes a log line to denote progress
			/// </summary>
			/// <param name="text"></param>
			public void Log( string text )
			{
				LogCentral.Current.LogInfo( text );
			}

			/// <summary>
			/// Writes a log line to denote an error
			/// </summary>
			/// <param name="text"></param>
			public void LogError( string text )
			{
				LogCentral.Current.LogError( text );
			}

			/// <summary>
			/// Writes a log line to denote a warning
			/// </summary>
			/// <param name="text"></param>
			public void LogWarning( string text )
			{
				LogCentral.Current.LogWarn( text );
			}

			/// <summary>
			/// Write a text to the current log.
			/// </summary>
			/// <param name="level"></param>
			/// <param name="text"></param>
			public void Log( NorvoFen.CommonInterfaces.LogLevel level, string text )
			{
				LogCentral.Current.LogInfo( text );
			}

			/// <summary>
			/// Write a text to the current log.
			/// </summary>
			/// <param name="level"></param>
			/// <param name="text"></param>
			public void LogError( NorvoFen.CommonInterfaces.LogLevel level, string text )
			{
				LogCentral.Current.LogError( text );
			}

			/// <summary>
			/// Write a text to the current log.
			/// </summary>
			/// <param name="level"></param>
			/// <param name="text"></param>
			public void LogWarning( NorvoFen.CommonInterfaces.LogLevel level, string text )
			{
				LogCentral.Current.LogWarn( text );
			}

			/// <summary>
			/// Write log to log file
			/// </summary>
			public void WriteLogToFile( )
			{
			}

			/// <summary>
			/// Set if we the automatic breaking / continuation should be done between log lines or preformatted text chunks
			/// </summary>
			public bool AutoBreak
			{
				set
				{
					// ignored
				}
			}

			/// <summary>
			/// This is called from the core code periodically during bigger pieces of work.
			/// The app should stop its background activity and call
			/// Storage.SayStopped() if the stop signal is set. This helps prevent the storage
			/// file from being locked by the main GUI when it is just printing. Also Printing can
			/// be stopped by this method.
			/// </summary>
			public void CheckAsyncStopProcessing( )
			{
			}

			#region IProgressLogTarget Members

			/// <summary>
			/// Set a different text that is displayed besides the progress indicator.
			/// </summary>
			public void SetProgressText( string text )
			{
				LogCentral.Current.LogInfo( text );
			}

			/// <summary>
			/// Set a text that says that the task has completed.
			/// </summary>
			/// <param name="text"></param>
			public void SetCompleteProgressText( string text )
			{
				LogCentral.Current.LogInfo( text );
			}

			/// <summary>
			/// This can possibly queried by other classes just would remain their
			/// user of AskingQuestions in this case.
			/// </summary>
			public NorvoFen.RuntimeBase.Logging.IProgressLogTargetUser User
			{
				get;
				set;
			}

			#endregion

			#region IPublishStatistics Members

			/// <summary>
			/// Sets the number of pages to publish.
			/// </summary>
			public int PageCount
			{
				set
				{
					// ignored
				}
			}

			/// <summary>
			/// Called when a page has been published.
			/// </summary>
			public void IncPage( )
			{
				// ignored
			}

			#endregion

			#region INotifyBytesUploaded Members

			/// <summary>
			/// Report that bytes in the amount of fileSize have been uploaded
			/// </summary>
			public void NotifyUploaded( long fileSize, TimeSpan duration )
			{
				// ignored
			}

			#endregion

			#region ICancelableProvider Members

			/// <summary>
			/// An object implementing the Cancelable interface.
			/// </summary>
			public Ralvenor.VoyagerLibrary.Common.IO.Cancelable Cancelable
			{
				// Returning null means no cancellation is offered for operations run through this
				// environment.
				get
				{
					// this currently is only used for downloading, not needed here
					return null;
				}
			}

			#endregion
		}
	}
}
