/*
 * Holds article counts and derives the number of articles not visible on the internet.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems {
	public class ArticleStatistics {
		private int totalArticlesCount;
		private int articlesInternetVisibleCount;

		public int TotalArticlesCount { get { return this.totalArticlesCount; } set { this.totalArticlesCount = value; } }
		public int ArticlesInternetVisibleCount { get { return this.articlesInternetVisibleCount; } set { this.articlesInternetVisibleCount = value; } }
		/// <summary>
		/// Clamped at zero: total 5 with 7 visible gives 0.
		/// </summary>
		public int ArticlesInternetInvisibleCount { get { return Math.Max(0, this.totalArticlesCount - this.articlesInternetVisibleCount); } }
	}
}
