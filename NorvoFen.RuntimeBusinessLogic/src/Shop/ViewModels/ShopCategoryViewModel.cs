/*
 * Holds a shop category model with its denormalized display strings, and through Children the view
 * models of its child categories, so nested instances form a category tree.
 */
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

namespace NorvoFen.RuntimeBusinessLogic.Shop.ViewModels
{
    public sealed class ShopCategoryViewModel
    {
        public ShopCategoryModel Model { get; set; }

        /// <summary>
        /// Denormalized.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Denormalized.
        /// </summary>
        public string IsActive { get; set; }

        /// <summary>
        /// Denormalized.
        /// </summary>
        public string FilterSearchString { get; set; }

        /// <summary>
        /// Denormalized.
        /// </summary>
        public ShopCategoryViewModel[] Children { get; set; }
    }
}
