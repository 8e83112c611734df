/*
 * Wraps one article's membership in a category as a sortable row with display strings and a lazily
 * loaded image. When a linking ShopArticlesCategoriesModel is set, the order position comes from
 * it, scaled between a stored integer and a double; otherwise it comes from ManualOrderPosition.
 * All three comparisons sort by that value, and StoreOrderPosition saves it back through a
 * ShopArticlesCategoriesController.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ZetaAsync;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.ManyToMany;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Shop.ViewModels
{
    public sealed class ShopArticleForCategoryViewModel
        : IOrderPositionFloat, IComparer<ShopArticleForCategoryViewModel>, IComparable, IComparable<ShopArticleForCategoryViewModel>
    {
        /// <summary>
        /// True when no category link exists. In that case the position is read from
        /// ManualOrderPosition, writes through the interface are ignored, and nothing is stored.
        /// </summary>
        public bool UseManualOrderPosition
        {
            get { return ArticlesCategoriesModel == null; }
        }

        void IOrderPositionFloat.StoreOrderPosition(OrderPositionStoreInformation information)
        {
            if (!UseManualOrderPosition)
            {
                OrderPositionHelper.SafeStoreOrderPosition(
                    information,
                    () =>
                    {
                        WebProject project = null;
                        // UserValue must hold either a ShopContext or a WebProject; for a project,
                        // a new shop context is created just for this store.
                        ShopContext context = information.UserValue as ShopContext;
                        if (context == null)
                        {
                            project = (WebProject) information.UserValue;
                        }

                        new ShopArticlesCategoriesController(context ?? project.CreateShopContext()).Store(
                            ArticlesCategoriesModel);
                    });
            }
        }

        double IOrderPositionFloat.OrderPosition
        {
            get
            {
                if (!UseManualOrderPosition)
                {    
                    // The stored integer is divided by factor, so 250000 reads as 2.5.
                    return ArticlesCategoriesModel.OrderPosition / factor;
                }

                return ManualOrderPosition;
            }
            set
            {
                if (!UseManualOrderPosition)
                {
                    // Scaled and truncated toward zero: 1.234567 becomes 123456 and reads back as
                    // 1.23456.
                    ArticlesCategoriesModel.OrderPosition = (int) (value * factor);
                }
            }
        }

        public long ManualOrderPosition { get; set; }

        /// <summary>
        /// Denormalized.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Denormalized.
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// Denormalized.
        /// </summary>
        public string Price { get; set; }

        /// <summary>
        /// Denormalized.
        /// </summary>
        public string IsActive { get; set; }

        /// <summary>
        /// Denormalized.
        /// </summary>
        public string FilterSearchString { get; set; }

        /// <summary>
        /// Uses only x and y, so any instance can serve as the comparer.
        /// </summary>
        int IComparer<ShopArticleForCategoryViewModel>.Compare(ShopArticleForCategoryViewModel x, ShopArticleForCategoryViewModel y)
        {
            double a = ((IOrderPositionFloat) x).OrderPosition;
            double b = ((IOrderPositionFloat) y).OrderPosition;
            return a.CompareTo(b);
        }

        int IComparable<ShopArticleForCategoryViewModel>.CompareTo(ShopArticleForCategoryViewModel other)
        {
            double a = ((IOrderPositionFloat) this).OrderPosition;
            double b = ((IOrderPositionFloat) other).OrderPosition;
            return a.CompareTo(b);
        }

        int IComparable.CompareTo(object other)
        {
            double a = ((IOrderPositionFloat)this).OrderPosition;
            // other must implement IOrderPositionFloat, or the cast throws.
            double b = ((IOrderPositionFloat) other).OrderPosition;
            return a.CompareTo(b);
        }

        public ShopCategoryModel CategoryModel { get; set; }

        public ShopArticleModel ArticleModel { get; set; }

        /// <summary>
        /// The image of the 'smallest' available image data in all languages.  It may be null too.
        /// </summary>
        public Image Image
        {
            get
            {
                // The flag is set before the fetch runs, so a null result is cached too, and the
                // fetch is not repeated until ImageFetch is assigned again.
                if (!_cacheFilled)
                {
                    _cacheFilled = true;
                    _cache = _imageFetch?.Invoke();
                }

                return _cache;
            }
        }

        public Func<Image> ImageFetch
        {
            private get { return _imageFetch; }
            set
            {
                // Assigning a new fetch clears the cache flag, so the next Image read calls it.
                _imageFetch = value;
                _cacheFilled = false;
            }
        }

        private bool _cacheFilled;

        private Image _cache;

        private Func<Image> _imageFetch;

        public ShopArticlesCategoriesModel ArticlesCategoriesModel { get; set; }

        /// <summary>
        /// Five decimal places of a double position survive the round trip through the integer
        /// field.
        /// </summary>
        private const double factor = 100000d;
    }
}
