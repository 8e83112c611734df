/*
 * Serves as a headless GUI and services implementation for rendering. Most progress and
 * notification members do nothing, log calls are forwarded to LogAndTraceHelper at the matching
 * severity, and the progress-target stop check throws when the wrapped Cancelable is cancelled.
 */
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Logging;
using NorvoFen.RuntimeBusinessLogic.Gui;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;

namespace NorvoFen.RuntimeBusinessLogic.BuildPublish.Build
{
    internal class HelperRenderGuiEnvironment : IRenderGui, IGuiServices
    {
        private Cancelable _cancelable;

        public HelperRenderGuiEnvironment(Cancelable cancelable)
        {
            _cancelable = cancelable;
        }

        IExceptionHandler IGuiServices.ExceptionHandler
        {
            // Returns no exception handler, so callers get null here.
            get { return null; }
        }

        /// <summary>
        /// Does nothing, unlike IProgressLogTarget.CheckAsyncStopProcessing below; cancellation
        /// therefore acts only through the progress-target check.
        /// </summary>
        void IGuiServices.CheckAsyncStopProcessing()
        {
            
        }

        void IRenderGui.NotifyUploaded(long fileSize, System.TimeSpan duration)
        {
            
        }

        int IRenderGui.PageCount
        {
            set {  }
        }

        void IRenderGui.IncPage()
        {
            
        }

        public Cancelable Cancelable
        {
            get
            {
                return _cancelable;
            }
        }

        void IProgressLogTarget.CheckAsyncStopProcessing()
        {
            // Throws through CancelHelper when the Cancelable passed to the constructor has been
            // cancelled.
            CancelHelper.CheckThrowCancel(_cancelable);
        }

        void IProgressLogTarget.SetProgressText(string text)
        {
            
        }

        void IProgressLogTarget.SetCompleteProgressText(string text)
        {
            
        }

        IProgressLogTargetUser IProgressLogTarget.User
        {
            get
            {
                return null;
            }
            set
            {
            }
        }


        /// <summary>
        /// No messages are kept, so there is never a previous one.
        /// </summary>
        string ILogTarget.GetPrevLogMessage(CommonInterfaces.LogLevel level)
        {
            return null;
        }

        bool ILogTarget.AutoBreak
        {
            set
            {
            }
        }

        /// <summary>
        /// The level argument is ignored; every message is logged at info severity.
        /// </summary>
        void ILogTarget.Log(CommonInterfaces.LogLevel level, string text)
        {
			LogAndTraceHelper.LogInfo(text);
		}

		void ILogTarget.LogError(CommonInterfaces.LogLevel level, string text)
        {
            LogAndTraceHelper.LogError(text);
		}

		void ILogTarget.LogWarning(CommonInterfaces.LogLevel level, string text)
        {
            LogAndTraceHelper.LogWarn(text);
		}

        void ILogTarget.WriteLogToFile()
        {
           
        }

        void ILogTargetSimple.Log(string text)
        {
			LogAndTraceHelper.LogInfo(text);
		}

        void ILogTargetSimple.LogError(string text)
        {
			LogAndTraceHelper.LogError(text);
		}

        void ILogTargetSimple.LogWarning(string text)
        {
			LogAndTraceHelper.LogWarn(text);
		}
    }
}
