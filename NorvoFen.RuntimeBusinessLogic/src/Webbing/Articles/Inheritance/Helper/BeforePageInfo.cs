/*
 * Serializable snapshot of a page's ID, parent page, project folder, active state and the page it
 * was cloned from.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Inheritance.Helper
{
	[Serializable]
	internal sealed class BeforePageInfo
	{
		public int PageID { get; set; }
		public int ParentPageID { get; set; }
		public int ProjectFolderID { get; set; }
		public bool IsActive { get; set; }
		public int ClonedFromPageID { get; set; }
	}
}
