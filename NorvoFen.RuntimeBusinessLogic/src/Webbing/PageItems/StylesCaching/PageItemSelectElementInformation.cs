/*
 * Describes one selectable page item (an article style, database style or form asset held in
 * Element) with its naming and category data, and caches its large preview image. The typed
 * accessors cast Element with as, so only the one matching the stored object is non-null.
 * LargeImage uses ElementType to pick where the image comes from, and Recalculate disposes the
 * cached image so the next read loads it again. IsAllowedForArea passes the check to whichever
 * style Element holds.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.StylesCaching
{
    using System;
    using System.Diagnostics;
    using RuntimeBase.Images;
    using RuntimeBusinessLogic.Webbing.Assets.Forms;
    using RuntimeBusinessLogic.Webbing.PageItems.Articles;
    using RuntimeBusinessLogic.Webbing.PageItems.Databases;

    [DebuggerDisplay("Name = {Name}, is widget = {IsWidget}")]
    public class PageItemSelectElementInformation
    {
        private MemoryStreamImageHolder _largeImage;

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
            // This tests a single flag bit, so the result is true whenever Widget is combined with
            // any other category flags.
            get { return ((CategoryType & PageItemSelectCategoryType.Widget) != 0); }
        }

        public PageItemSelectElementType ElementType { get; set; }

        public PageItemSelectCategoryType CategoryType { get; set; }

        // store here the instance
        public object Element { get; set; }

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

        // for lazy load purposes
        public MemoryStreamImageHolder LargeImage
        {
            get
            {
                // The image is loaded on the first read only. ElementType must agree with the
                // object stored in Element, because the matching typed accessor is null otherwise.
                if (_largeImage == null)
                {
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
                            // No other ElementType value has an image source, so reading
                            // LargeImage for it throws.
                            throw new ArgumentOutOfRangeException();
                    }
                }

                return _largeImage;
            }
        }

        public PageItemSelectElementInformation Recalculate()
        {
            // drop any caching data

            if (_largeImage != null)
            {
                // dispose otherwise
                var tmp = _largeImage;
                // The field is cleared before Dispose runs, so it never points at a disposed
                // holder, even if Dispose throws.
                _largeImage = null;
                ((IDisposable)tmp).Dispose();
            }

            // The same instance is returned so the call can be chained.
            return this;
        }

        public bool IsAllowedForArea(string areaName)
        {
            var aStyle = ArticleStyle;
            if (aStyle != null)
            {
                return aStyle.IsAllowedForArea(areaName);
            }

            var dStyle = DatabaseStyle;
            if (dStyle != null)
            {
                return dStyle.IsAllowedForArea(areaName);
            }

            // A form or any other element counts as not allowed in every area.
            return false;
        }
    }
}
