/*
 * Imports shop articles in bulk within one SQLite transaction. Callers must call StartBatch, then
 * StoreNew for each article, then FinishBatch. StartBatch opens the connection and begins a
 * transaction unless one is already open. StoreNew inserts each article with its children and one
 * category link, and remembers the article. FinishBatch renders the remembered articles and their
 * categories for each flavor, prepares each article, commits only a transaction it began itself,
 * and releases the connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SQLiteNetExtensions.Extensions;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Preparation.Single;
using NorvoFen.RuntimeBusinessLogic.Shop.Rendering;
using NorvoFen.RuntimeBusinessLogic.Shop.Rendering.Articles;
using NorvoFen.RuntimeBusinessLogic.Shop.Rendering.Categories;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary
{
    public sealed class ShopArticleBatchController : LocalBaseController<ShopArticleModel>
    {
        /// <summary>
        /// Holds the articles stored since construction; FinishBatch renders and prepares only
        /// these.
        /// </summary>
        private readonly List<ShopArticleModel> _importedArticles;
        private readonly bool _prepareOutput;
        // ReSharper disable once InconsistentNaming
        private SQLiteConnectionWrapperLock _db;
        /// <summary>
        /// Records whether a transaction was already open at StartBatch, so the batch neither
        /// begins nor commits an outer caller's transaction.
        /// </summary>
        private bool _t;

        public ShopArticleBatchController(ShopContext context, bool prepareOutput = true,
            bool markDbAsDirty = true)
            : base(context, true, true, markDbAsDirty)
        {
            _importedArticles = new List<ShopArticleModel>();
            _prepareOutput = prepareOutput;
        }

        public void StartBatch()
        {
            _db = GetDbConnection();
            _t = _db.Conn.IsInTransaction;
            if (!_t)
                _db.Conn.BeginTransaction();
        }

        public void FinishBatch()
        {
            if (_db == null)
                throw new InvalidOperationException($"{nameof(StartBatch)}() must be called before {nameof(FinishBatch)}().");

            // With no stored articles, the database is not marked dirty and nothing is rendered,
            // but the commit and dispose below still run.
            if (_importedArticles.Any())
            {
                CheckMarkDbAsDirty($"Speichere DB-Model vom Typ „{typeof (ShopArticleModel)}“.");

                if (_prepareOutput)
                {
                    // Runs once for each flavor that AsArray returns for OutputFlavor.All.
                    foreach (var flavor in OutputFlavorExtensions.AsArray(OutputFlavor.All))
                    {
                        var renderingCentral = new MySimplyShopDummyRenderingCentral(Context, flavor);

                        // articles
                        var rArts = new MultipleShopArticlesRenderer(renderingCentral, flavor, Context);
                        var rCats = new MultipleShopCategoriesRenderer(renderingCentral, flavor, Context);
                        rArts.Render(_importedArticles);

                        // categories
                        var acc = new ShopArticleController(Context);
                        // Articles without an Id are looked up as Id 0. Null categories are
                        // dropped, but duplicates are kept, so a category shared by two articles
                        // is rendered twice.
                        var categories = _importedArticles
                            .SelectMany(a => acc.GetCategoriesForArticle(a.Id.GetValueOrDefault()))
                            .Where(c => c != null).ToList();
                        rCats.Render(categories);
                    }

                    // Runs a full preparation, rendering included, after the per-flavor rendering
                    // loop.
                    foreach (var article in _importedArticles)
                        new OneShopArticleModelPreparer(Context).Prepare(article);
                }
            }

            if (!_t)
                _db.Conn.Commit();

            _db.CheckDispose();
        }

        public void StoreNew(ShopArticleModel model, ShopCategoryModel category)
        {
            // Needs StartBatch first, since _db is set there. The insert must come before the
            // category link, because the link reads model.Id.
            _db.Conn.InsertWithChildren(model, RecursiveSelect);
            setCategoryForArticle(_db.Conn, model.Id.GetValueOrDefault(), category.Id.GetValueOrDefault());

            _importedArticles.Add(model);

            if (_prepareOutput)
            {
                // Rendering is skipped here and happens for the whole batch in FinishBatch.
                var preparer = new OneShopArticleModelPreparer(Context)
                {
                    WantRender = false
                };
                preparer.Prepare(model);
            }
        }

        private static void setCategoryForArticle(SQLite.SQLiteConnection conn, int articleId, int categoryId)
        {
            // Every link is written with order position 0.
            conn.Execute(
                @"INSERT INTO ArticlesCategories (ArticleId, CategoryId, OrderPosition) 
                VALUES (?, ?, ?)", articleId, categoryId, 0);
        }

        public override void Store(ShopArticleModel model)
        {
            // Single-article storing is refused, so batch callers must use StoreNew.
            throw new NotImplementedException("Massenoperationen sollten ein anderes Store() nutzen.");
        }
    }
}
