/*
 * Holds page counts set from outside and derives the invisible counts from them.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages
{
	using System;

	public class PageStatistics
	{

		private int _totalPagesCount;
		public int TotalPagesCount
		{
			get { return _totalPagesCount; }
			set { _totalPagesCount = value; }
		}


		private int _pagesInternetVisibleCount;
		public int PagesInternetVisibleCount
		{
			get { return _pagesInternetVisibleCount; }
			set { _pagesInternetVisibleCount = value; }
		}


		private int _pagesMenuVisibleCount;
		public int PagesMenuVisibleCount
		{
			get { return _pagesMenuVisibleCount; }
			set { _pagesMenuVisibleCount = value; }
		}


		private int _pagesWithUrlCount;
		public int PagesWithUrlCount
		{
			get { return _pagesWithUrlCount; }
			set
			{
				_pagesWithUrlCount = value;
			}
		}


		public int PagesInternetInvisibleCount 
		{
			// The result is clamped at zero, so a total of 10 with 12 visible gives 0 rather than
			// -2.
			get { return Math.Max(0, TotalPagesCount - PagesInternetVisibleCount); }
		}
	
		
		public int PagesMenuInvisibleCount 
		{
			get { return Math.Max(0, TotalPagesCount - PagesMenuVisibleCount); }
		}


	}
}
