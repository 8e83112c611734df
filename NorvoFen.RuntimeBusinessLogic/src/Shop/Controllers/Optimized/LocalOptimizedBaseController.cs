/*
 * Base for read-only shop list controllers that query the local SQLite store directly. It hands
 * each query its own locked connection and caches the default language code in the context's
 * InMemCache.
 */
namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Optimized
{
    using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
    using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
    using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
    using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

    public abstract class LocalOptimizedBaseController
    {
        protected LocalOptimizedBaseController(ShopContext context)
        {
            this.Context = context;
        }

        protected ShopContext Context { get; }

        /// <summary>
        /// Each call creates a new connection wrapper that the caller must dispose; the subclasses
        /// wrap it in using.
        /// </summary>
        protected SQLiteConnectionWrapperLock GetDbConnection()
        {
            ShopLocalStorageController slc = new ShopLocalStorageController(this.Context);
            return slc.GetDbConnection();
        }

        protected string GetDefaultLanguageCode()
        {
            const string Key = "LocalOptimizedBaseController.GetDefaultLanguageCode";
            // Only the first successful lookup asks ShopLegalEntityController. A null code can't
            // be told apart from a cache miss, so it is looked up again on every call.
            string languageCode = this.Context.InMemCache.Get(Key) as string;
            if (languageCode != null)
            {
                return languageCode;
            }

            languageCode = new ShopLegalEntityController(this.Context).DefaultLanguageCode;
            this.Context.InMemCache.Set(Key, languageCode);
            return languageCode;
        }
    }
}
