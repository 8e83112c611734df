/*
 * Describes one selectable page item, which is an article style, a database style or a form,
 * together with its names and category, and holds the item itself in the untyped Element. The
 * typed accessors cast Element and return null when it is a different type. LargeImage loads the
 * preview once, according to ElementType, and caches it until Recalculate disposes it. The area
 * check asks whichever style Element turns out to be.
 */
using System;
using System.Diagnostics;
using NorvoFen.LegacyRuntimeBase.Images;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Forms;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Databases;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.StylesCaching
{
	[DebuggerDisplay("Name = {Name}, is widget = {IsWidget}")]
	public class PageItemSelectElementInformation
	{
		public int OrderPosition { get; set; }

		public string Name { get; set; }

		public string UIName { get; set; }

		public string RootCategoryInternalName { get; set; }

		public string RootCategoryUIName { get; set; }

		public string CategoryInternalName { get; set; }

		public string CategoryUIName { get; set; }

		public string Description { get; set; }

		public bool IsWidget
		{
			// CategoryType is tested as a bit set, so this stays true when other flags are set
			// alongside Widget.
			get { return (CategoryType & PageItemSelectCategoryType.Widget) != 0; }
		}

		public PageItemSelectElementType ElementType { get; set; }

		public PageItemSelectCategoryType CategoryType { get; set; }

		public object Element { get; set; }

		/// <summary>
		/// Returns null when Element is not an article style; IsAllowedForArea relies on that null
		/// to move on to the next candidate.
		/// </summary>
		public WebArticleStyle ArticleStyle
		{
			get { return Element as WebArticleStyle; }
		}

		public WebDatabaseStyle DatabaseStyle
		{
			get { return Element as WebDatabaseStyle; }
		}

		public WebFormAsset Form
		{
			get { return Element as WebFormAsset; }
		}

		private MemoryStreamImageHolder _largeImage;
		public MemoryStreamImageHolder LargeImage
		{
			get
			{
				if (_largeImage != null)
				{
					return _largeImage;
				}
				// ElementType has to match the runtime type of Element, otherwise the typed
				// accessor below returns null and the call on it throws.
				switch (ElementType)
				{
					case PageItemSelectElementType.Article:
						_largeImage = ArticleStyle.GetLargeImage();
						break;
					case PageItemSelectElementType.Database:
						_largeImage = DatabaseStyle.GetLargeImage();
						break;
					case PageItemSelectElementType.Form:
						_largeImage = Form.LargeImage;
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
				return _largeImage;
			}
		}

		public PageItemSelectElementInformation Recalculate()
		{
			if (_largeImage != null)
			{
				// The field is cleared before Dispose, so the getter never returns a disposed
				// image and the next read loads a fresh one.
				var t = _largeImage;
				_largeImage = null;

				t.Dispose();
			}
			return this;
		}

		public bool IsAllowedForArea(string areaName)
		{
			// An article style answers first, then a database style; forms and any other element
			// give false.
			return ArticleStyle?.IsAllowedForArea(areaName)
			       ?? DatabaseStyle?.IsAllowedForArea(areaName)
			       ?? false;
		}
	}
}
