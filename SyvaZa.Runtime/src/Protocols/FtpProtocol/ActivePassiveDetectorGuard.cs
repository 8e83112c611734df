using System;
using Rebex.Net;
using SyvaZa.Runtime.Main;
using SyvaZa.Runtime.Protocols.Base;

namespace SyvaZa.Runtime.Protocols.FtpProtocol
{
	/// <summary>
	/// Runs an FTP action and, when no passive mode was configured, detects a working mode by
	/// toggling Active and Passive after each FtpException.
	/// </summary>
	internal class ActivePassiveDetectorGuard : IDisposable
	{
		private const int MaxTryCount = 2;
		private readonly ActivePassiveGuardDelegate _guardDelegate;
		private readonly IActivePassiveDetectorHolder _holder;

		public ActivePassiveDetectorGuard(IActivePassiveDetectorHolder holder, ActivePassiveGuardDelegate guardDelegate)
		{
			if (holder == null) throw new ArgumentNullException("holder");
			if (guardDelegate == null) throw new ArgumentNullException("guardDelegate");
			_holder = holder;
			_guardDelegate = guardDelegate;
			// An explicitly configured mode runs the action once with no retries.
			if (_holder.OriginalPassiveMode == PassiveMode.Automatic)
			{
				doGuard();
			}
			else
			{
				// nothing to guard
				_guardDelegate();
			}
		}

		protected PassiveMode SucceededActivePassive { get; private set; }

		#region Implementation of IDisposable

		void IDisposable.Dispose()
		{
		}

		#endregion

		void doGuard()
		{
			int retryCount = 0;
			// Up to three attempts in total: the first try plus MaxTryCount toggles before the
			// exception is rethrown.
			do
			{
				try
				{
					// Restore original state if we've been called again while original state is set explicitly and the Ftp object
					// hasn't already been reset to that state
					if (_holder.CurrentPassiveMode != PassiveMode.Automatic)
					{
						bool passiveMode = _holder.CurrentPassiveMode == PassiveMode.Passive;
						if (_holder.Ftp.Passive != passiveMode)
						{
							_holder.Ftp.Passive = passiveMode;
						}
					}
					_guardDelegate();
					SucceededActivePassive = _holder.Ftp.Passive ? PassiveMode.Passive : PassiveMode.Active;
					// Stores the working mode on the holder so later guards start with it.
					_holder.CurrentPassiveMode = SucceededActivePassive;
					break;
				}
				catch (FtpException ex)
				{
					// NOTE: This is not really meant for "recovery" purposes; all it does is to toggle between
					// Active/Passive FTP mode so as to *DETECT* the correct one if none was otherwise specified in the settings
					_holder.LogToSink(string.Format("Caught exception during Active/Passive guarding: {0}.", ex.Message), "Data transfer",
						LoggingLevel.Info, LoggingEventArgs.DirectionType.Other);
					if (retryCount >= MaxTryCount)
					{
						_holder.LogToSink(string.Format("Exceeded maximum retry count of {0}. Throwing.", MaxTryCount), "Data transfer",
							LoggingLevel.Info, LoggingEventArgs.DirectionType.Other);
						throw;
					}
					_holder.LogToSink(string.Format("Retry count {0} of {1}. Toggling Active/Passive.", retryCount, MaxTryCount), "Data transfer",
						LoggingLevel.Info, LoggingEventArgs.DirectionType.Other);
					_holder.Ftp.Passive = !_holder.Ftp.Passive;
					retryCount++;
				}
			} while (true);
		}
	}
}
