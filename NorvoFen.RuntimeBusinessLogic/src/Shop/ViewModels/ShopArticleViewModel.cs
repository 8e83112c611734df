using System;
using System.Drawing;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

namespace NorvoFen.RuntimeBusinessLogic.Shop.ViewModels
{
    public sealed class ShopArticleViewModel
    {
        public ShopArticleModel Model { get; set; }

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
        /// The image of the 'smallest' available image data in all languages.  It may be null too.
        /// </summary>
        public Image Image
        {
            // The fetch runs at most once per assigned delegate, and a null result is cached too.
            get
            {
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
            // Clears the cache flag, so the next Image read calls the new delegate.
            set
            {
                _imageFetch = value;
                _cacheFilled = false;
            }
        }

        private bool _cacheFilled;

        private Image _cache;

        private Func<Image> _imageFetch;
    }
}
