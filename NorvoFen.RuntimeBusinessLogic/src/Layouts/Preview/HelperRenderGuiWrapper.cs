/*
 * Turns rendering progress into snapshot objects for an optional callback and discards all log
 * output. Setting the page count resets the current page to zero, and IncPage advances it. Both
 * progress-text setters check the shared Cancelable through CancelHelper.CheckThrowCancel before
 * they store the text. Each change builds a new HelperRenderGuiWrapperProgressInfo that holds the
 * current page count, page number, text and Cancelable.
 */
using System;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Logging;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;
using Cancelable = Ralvenor.VoyagerLibrary.Common.IO.Cancelable;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Preview
{
	/// <summary>
	/// The setters are internal, so code outside this assembly can only read the values that the
	/// wrapper filled in.
	/// </summary>
	public sealed class HelperRenderGuiWrapperProgressInfo
	{
		public int PageCount { get; internal set; }

		public int CurrentPage { get; internal set; }

		public string ProgressText { get; internal set; }

		public Cancelable Cancelable { get; internal set; }
	}

	public class HelperRenderGuiWrapper : IRenderGui
	{
		public HelperRenderGuiWrapper(Cancelable cancelable)
		{
			_cancelable = cancelable;
		}
		/// <summary>
		/// Gets a new snapshot on each page-count change, page increment or progress-text change.
		/// If it is null, progress is not reported.
		/// </summary>
		public Action<HelperRenderGuiWrapperProgressInfo> ProgressAction { get; set; }

		void ILogTargetSimple.Log(string text)
		{
		}

		void ILogTargetSimple.LogError(string text)
		{
		}

		void ILogTargetSimple.LogWarning(string text)
		{
		}

		void ILogTarget.Log(LogLevel level, string text)
		{
		}

		void ILogTarget.LogError(LogLevel level, string text)
		{
		}

		void ILogTarget.LogWarning(LogLevel level, string text)
		{
		}

		void ILogTarget.WriteLogToFile()
		{
		}

		string ILogTarget.GetPrevLogMessage(LogLevel level)
		{
			return null;
		}

		bool ILogTarget.AutoBreak
		{
			set { }
		}

		void IProgressLogTarget.CheckAsyncStopProcessing()
		{
		}

		void IProgressLogTarget.SetProgressText(string text)
		{
			CancelHelper.CheckThrowCancel(_cancelable);
			_progressText = text;
			notifyProgress();
		}

		void IProgressLogTarget.SetCompleteProgressText(string text)
		{
			CancelHelper.CheckThrowCancel(_cancelable);
			_progressText = text;
			notifyProgress();
		}

		IProgressLogTargetUser IProgressLogTarget.User
		{
			get { return null; }
			set { }
		}

		void IRenderGui.NotifyUploaded(long fileSize, TimeSpan duration)
		{
		}

		int IRenderGui.PageCount
		{
			set
			{
				_pageCount = value;
				// A new page count restarts the count. For example, setting 5 after three IncPage
				// calls reports page 0 of 5.
				_currentPage = 0;
				notifyProgress();
			}
		}

		void IRenderGui.IncPage()
		{
			// Unlike the text setters, this does not check the Cancelable before it reports.
			_currentPage++;
			notifyProgress();
		}

		private void notifyProgress()
		{
			ProgressAction?.Invoke(new HelperRenderGuiWrapperProgressInfo
				{
					Cancelable = Cancelable,
					CurrentPage = _currentPage,
					PageCount = _pageCount,
					ProgressText = _progressText
				});
		}

		public Ralvenor.VoyagerLibrary.Common.IO.Cancelable Cancelable => _cancelable;

		private readonly Ralvenor.VoyagerLibrary.Common.IO.Cancelable _cancelable;
		private int _pageCount;
		private int _currentPage;
		private string _progressText;
	}
}
