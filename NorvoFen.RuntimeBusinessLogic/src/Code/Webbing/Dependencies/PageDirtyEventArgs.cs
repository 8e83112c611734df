/*
 * Event argument that carries one WebPage to its handlers. The constructor stores the page in a
 * readonly field, and Page returns that same reference unchanged.
 */
using System;

using Zeta.EnterpriseLibrary.Data;

using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Lifetime;
using NorvoFen.RuntimeBusinessLogic.Code.Logging;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Authorization;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Dependencies
{
	public class PageDirtyEventArgs : EventArgs
	{
		private readonly WebPage _page;

		public PageDirtyEventArgs ( WebPage page )
		{
			_page = page;
		}

		public WebPage Page
		{
			get
			{
				return _page;
			}
		}
	}
}
