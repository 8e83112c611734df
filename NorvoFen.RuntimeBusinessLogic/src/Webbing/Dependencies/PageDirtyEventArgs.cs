/*
 * Declares a data-free event argument for page-dirty events and an internal holder describing one
 * dirty-page reason.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies
{
	public class PageDirtyEventArgs : EventArgs
	{
		public PageDirtyEventArgs()
		{
		}
	}

	class PageDirtyReasonInfo
	{
		public PageDirtyReasonInfo()
		{
		}

		public DependencyDirtyReasonType Type { get; set; }
		public int PageID { get; set; }
		public string PageName { get; set; }
		public string Reason { get; set; }
		public DateTime Date { get { return this._date; } }
		/// <summary>
		/// Fixed at construction from the local clock and never changed.
		/// </summary>
		readonly DateTime _date = DateTime.Now;
	}
}
