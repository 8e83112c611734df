using System;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common
{
	/// <summary>
	/// Where a page item stands on its page: the order position of its paragraph, of its column in the
	/// paragraph and of the item in the column. Sorts by paragraph, then column, then item.
	/// </summary>
	public sealed class PageItemPositionInfo : IComparable<PageItemPositionInfo>
	{
		public int ItemParagraphPosition { get; set; }

		public int ItemColumnPosition { get; set; }

		public int ItemPosition { get; set; }

		public int CompareTo(PageItemPositionInfo other)
		{
			if (other == null) return 1;

			var result = ItemParagraphPosition.CompareTo(other.ItemParagraphPosition);
			if (result == 0) result = ItemColumnPosition.CompareTo(other.ItemColumnPosition);
			if (result == 0) result = ItemPosition.CompareTo(other.ItemPosition);
			return result;
		}
	}
}
