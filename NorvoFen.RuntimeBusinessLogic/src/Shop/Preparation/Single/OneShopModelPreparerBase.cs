/*
 * Common base for preparers that rebuild the derived data of one shop model. A subclass supplies
 * CorePrepare, and callers go through Prepare, which passes the model straight to it.
 */
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Preparation.Single
{
    internal abstract class OneShopModelPreparerBase<T> where T: new()
    {
        #region prot. properties

        /// <summary>
        /// Set once in the constructor and shared by every preparation step.
        /// </summary>
        protected ShopContext Context { get; }

        #endregion

        #region instance

        #region constructors

        protected OneShopModelPreparerBase(ShopContext context)
        {
            Context = context;
        }

        #endregion

        #region prot. methods

        protected abstract void CorePrepare(T model);

        #endregion

        #region pub. methods

        public void Prepare(T model)
        {
            CorePrepare(model);
        }

        #endregion

        #endregion
    }
}
