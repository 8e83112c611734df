/*
 * Bundles a web project with a per-instance in-memory cache and an optional placeholder image for
 * shop controllers.
 */
using System.Collections.Concurrent;
using System.Drawing;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure
{
    public sealed class ShopContext : ZetaAsync.IShopContextBase
    {
        /// <summary>
        /// A very simple in memory cache. Useful for caching controller results.
        /// </summary>
        public ShopSimpleInMemoryCache InMemCache { get; } = new ShopSimpleInMemoryCache();


        /// <summary>
        /// Each call creates a new context with its own empty cache, so cached results are not
        /// shared between contexts; CreateShopContext goes through here too.
        /// </summary>
        public static ShopContext FromProject(WebProject project)
        {
            return new ShopContext { Project = project };
        }

        public WebProject Project { get; private set; }

        public Image ShopImageNone { get; set; }
    }

    public static class ShopContextExtensions
    {
        public static ShopContext CreateShopContext(this WebProject project)
        {
            return ShopContext.FromProject(project);
        }

        /// <summary>
        /// Accepts a null context and returns the same instance, so it can be chained after
        /// CreateShopContext.
        /// </summary>
        public static ShopContext SetShopImageNone(this ShopContext context, Image image)
        {
            if (context != null) context.ShopImageNone = image;
            return context;
        }
    }
}
