/*
 * Imports shop articles from the first worksheet of an Excel workbook into a destination shop
 * category, one article per row after the header row. Import copies the workbook into a fresh
 * temporary folder and reads each row into an ArticleInOneRowModel. It passes that model to
 * importModel, which builds a ShopArticleModel, attaches an optional image and stores the article
 * through the batch controller held in ImportContextInformation. InitializationHelperInformation
 * carries values shared by all rows, and ImportContextData remembers imported images by file name
 * so that a picture named on several rows becomes one asset.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using OfficeOpenXml;
using OfficeOpenXml.Style.Dxf;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using ZetaShortPaths;


namespace NorvoFen.RuntimeBusinessLogic.Shop.Import
{
    public static class ShopLocalDataHeadstartImportController
    {
        /// <summary>
        /// importCount is reset to zero and then raised after each stored article, so a caller
        /// still learns how many rows were done when a cancel or an error ends the loop early. A
        /// workbook without worksheets raises a ZpRuntimeBusinessLogicException.
        /// </summary>
        public static void Import(StoreInformation storeInformation, ShopLocalDataHeadstartImportInformation information, ref int importCount)
        {
            var can = information.Cancelable;

            importCount = 0;

            var tempDir = ZetaShortPaths.ZspIOHelper.GetTempDirectory();
            // The current tick count in the folder name gives each call its own folder under the
            // temp directory, and the outer finally removes the whole folder again.
            var tempDirForExcelProcessing = tempDir.CombineDirectory($"ZP-{DateTime.Now.Ticks}").CheckCreate();
            var newSourceExcelFile = tempDirForExcelProcessing.CombineFile(information.SourceFilePath.Name);

            try
            {
                // WORKAROUND for:
                // Instances where actual work is conducted are inside a try-finally block to ensure the deletion of tempDirForExcelProcessing.
                // This approach prevents file access errors that could occur when operations attempt to access files concurrently.
                // Typically, the error arises if an antivirus scanner is processing the file simultaneously.
                // By recreating the file in a temporary directory, access attempts from multiple processes are mitigated.
                // This strategy significantly alleviates issues related to concurrent file access, enhancing the robustness of the operation.

                information.SourceFilePath.CopyTo(newSourceExcelFile.FullName, true);


                using (var pk = new ExcelPackage(new FileInfo(newSourceExcelFile.FullName)))
                {
                    // HINT: by setting that property we have to use 1-based ordinals!
                    pk.Compatibility.IsWorksheets1Based = true;

                    CancelHelper.CheckThrowCancel(can);

                    var workbook = pk.Workbook;

                    if(workbook.Worksheets.Count <= 0)
                        throw new ZpRuntimeBusinessLogicException("Keine Arbeitsblätter in der Excel-Arbeitsmappe enthalten.");

                    // Only the first worksheet is read; index 1 is valid because of the 1-based
                    // setting above.
                    var ws = workbook.Worksheets[1];
                    var s = ws.Dimension.Start;
                    var e = ws.Dimension.End;
                    // The first used row is the header, so rows counts data rows only: a range
                    // from row 1 to row 51 gives 50. With only a header the method returns here
                    // with importCount zero, before the batch starts, and the temporary folder is
                    // still deleted.
                    var rows = e.Row - s.Row;
                    if (rows <= 0) return;

                    // Context informations
                    var ici = generateImportContextInformation(information);

                    // Additional data
                    var ihi = generateInitializationHelperInformation(information);

                    information.ReportProgress?.Invoke("Beginne mit Import…");
                    ici.Abc.StartBatch();
                    var imprtContextData = new ImportContextData();

                    try
                    {
                        // The cancel check at the start of each pass lets a cancel take effect
                        // between articles, never halfway through one.
                        for (var row = s.Row + 1; row <= e.Row; row++)
                        {
                            CancelHelper.CheckThrowCancel(can);

                            // Progress is reported before the first row and then every tenth row:
                            // importCount 0 shows 1, importCount 9 shows 10, then 20, 30 and so
                            // on.
                            if (importCount == 0 || (importCount + 1) % 10 == 0)
                                information.ReportProgress?.Invoke($"{importCount + 1} von {rows} Artikeln importiert…");

                            var model = makeModelForRow(ws, row);
                            importModel(imprtContextData, storeInformation, information, model, ici, ihi);
                            importCount++;
                        }
                    }
                    finally
                    {
                        // This block runs on success, cancel and error alike, so the batch started
                        // before the loop is finished in each case. Cancellation is switched off
                        // before that happens.
                        information.DisableCancel();
                        information.ReportProgress?.Invoke($"Stelle Import fertig…");
                        ici.Abc.FinishBatch();
                    }
                }
            }
            finally
            {
                tempDirForExcelProcessing.SafeDelete();
            }
        }
          

        /// <summary>
        /// Both flags given to the batch controller are the negation of UseAutomationStore. The
        /// auto-import image category is looked up once here and reused for every image of the
        /// import.
        /// </summary>
        private static ImportContextInformation generateImportContextInformation(ShopLocalDataHeadstartImportInformation information)
        {
            return new ImportContextInformation()
            {
                Abc = new ShopArticleBatchController(information.ShopContext, !information.UseAutomationStore, !information.UseAutomationStore),
                AutoImportCategory = information.Project.AssetManager.GetImageAssetAutoImportedCategory(StoreInformation.All)
            };
        }

        /// <summary>
        /// The legal entity found here decides which language block each article fills. The article
        /// count and the next article number ordinal are read from the store once, before any row.
        /// </summary>
        private static InitializationHelperInformation generateInitializationHelperInformation(ShopLocalDataHeadstartImportInformation information)
        {
            var lec = new ShopLegalEntityController(information.ShopContext);
            var ac = new ShopArticleController(information.ShopContext);
            return new InitializationHelperInformation()
            {
                DefaultLegalEntity = information.UseAutomationStore ? getDefaultEntityForAutomation(information.ShopContext, lec) : lec.GetDefaultEntity(),
                ArticleCount = ac.CountAllArticles(),
                NextArticleNumberOrdinal = ac.GetNextArticleNumberOrdinal()
            };
        }

        /// <summary>
        /// Searches the automation entities for one whose language code matches the default
        /// language, ignoring case. If none matches, a new entity is built from project settings,
        /// with fallbacks of EUR, a dot as thousands separator, a comma as decimal separator and
        /// one VAT factor of 0.19. That entity is stored and returned, and its name counts on from
        /// the existing entities, so with two entities it becomes Mandant 3.
        /// </summary>
        private static ShopLegalEntityModel getDefaultEntityForAutomation(ShopContext context, ShopLegalEntityController controller)
        {
            var languageCode = controller.DefaultLanguageCode;
            var entity = controller.GetAllForAutomation().FirstOrDefault(entity => entity.LanguageCode.EqualsNoCase(languageCode));
            if (entity != null) return entity;
            entity = new ShopLegalEntityModel()
            {
                Name = $"Mandant {controller.CountAllLegelEntities() + 1}",
                LanguageCode = controller.DefaultLanguageCode,
                CurrencyCode = ConvertHelper.ToString(context.Project?.SettingsDynamic["shop-default-currency-code"], "EUR")?.ToUpperInvariant() ?? "EUR",
                ThousandsSeparator = ConvertHelper.ToString(context.Project?.SettingsDynamic["shop-default-thousands-separator"], ".") ?? ".",
                DecimalSeparator = ConvertHelper.ToString(context.Project?.SettingsDynamic["shop-default-decimal-separator"], ",") ?? ","
            };
            entity.SetVatFactors(
                new[] { ConvertHelper.ToDecimal(context.Project?.SettingsDynamic["shop-default-vat-factor-1"], 0.19m) });
            controller.StoreForAutomation(entity);
            return entity;
        }


        /// <summary>
        /// The image is attached before StoreNew, so the stored article already carries it.
        /// ArticleCount is raised afterwards, so the next row's Initialize and GetLanguage receive
        /// the updated count.
        /// </summary>
        private static void importModel(ImportContextData importContextData, StoreInformation storeInformation, ShopLocalDataHeadstartImportInformation information, ArticleInOneRowModel sourceModel, ImportContextInformation ici, InitializationHelperInformation ihi)
        {
            var article = new ShopArticleModel().Initialize(information.ShopContext, ihi);
            var desA = article.GetLanguage(ihi.DefaultLegalEntity.LanguageCode, information.ShopContext, ihi);
            article.Number = sourceModel.Number;
            desA.Name = sourceModel.Name;
            desA.ShortDescription = sourceModel.ShortDescription;
            desA.Description = sourceModel.Description;
            desA.Price = sourceModel.Price;

            var imageFile = getSourceImageFilePath(sourceModel.ImageFile, information);
            if (imageFile != null)
            {
                importSourceImage(importContextData, storeInformation, article, imageFile, information, ici);
            }

            ici.Abc.StoreNew(article, information.DestinationCategory);

            ihi.ArticleCount++;
        }

        public sealed class ImportContextData
        {
            /// <summary>
            /// Keys are file names without their folder, compared ignoring case, so Logo.jpg and
            /// LOGO.JPG in different folders share one imported asset; the value is that asset's
            /// object ID string.
            /// </summary>
            public Dictionary<string, string> ImportedImageCache { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

       
        private class ImportContextInformation
        {
            public ShopArticleBatchController Abc { get; set; }
            public WebAssetCategory AutoImportCategory { get; set; }
        }
        

        /// <summary>
        /// On a cache hit only a new article image entry pointing at the existing asset is added.
        /// On a miss a new asset is placed after the highest order position in the auto-import
        /// category, imported with its width capped and its height unlimited, and its ID is cached
        /// for later rows.
        /// </summary>
        private static void importSourceImage(ImportContextData importContextData, StoreInformation storeInformation, ShopArticleModel article, FileInfo sourceImage, ShopLocalDataHeadstartImportInformation information, ImportContextInformation ici)
        {
            var p = information.Project;
            var autoImportCategory = ici.AutoImportCategory;
            var imageCache = importContextData.ImportedImageCache;
            string newImageOid;
            if (imageCache.TryGetValue(sourceImage?.Name ?? string.Empty,out newImageOid))
            {
                var sia = new ShopArticleImageModel() { ImageOid = newImageOid }.Initialize(article, p.CreateShopContext());
                // A new article may not have an image list yet, so the list is created on first
                // use.
                article.Images ??= new List<ShopArticleImageModel>();
                article.Images.Add(sia);
            }
            else
            {
                var newImgAsset = new WebImageAsset(p)
                {
                    CategoryID = autoImportCategory.ID,
                    OrderPosition = autoImportCategory.HighestAssetOrderPosition + 1,
                    Compression = p.SettingsImages.DefaultCompression
                };

                var importFormat = new WebImageImportFormat()
                {
                    DstType = ImageImportDestinationFormat.BestConversion,
                    SetMaxWidth = true,
                    SetMaxHeight = false,
                    MaxWidth = p.SettingsImages.MaxOriginalImageWidth
                };
                WebImageAssetImportController.SafeImport(storeInformation, newImgAsset, sourceImage, sourceImage.Name, importFormat,
                    true, null);

                var sia = new ShopArticleImageModel() { ImageOid = WebHelper.BuildObjectIDString(newImgAsset) }.Initialize(article, p.CreateShopContext());
                article.Images ??= new List<ShopArticleImageModel>();
                article.Images.Add(sia);


                imageCache[sourceImage.Name] = sia.ImageOid;
            }
        }

        /// <summary>
        /// A blank cell or a file that cannot be found gives null. A path that exists as written is
        /// used directly; otherwise it is resolved against the folder of the original workbook, not
        /// the temporary copy, so a cell holding pic.png finds the file next to the workbook.
        /// </summary>
        private static FileInfo getSourceImageFilePath(string sourceModelImageFile, ShopLocalDataHeadstartImportInformation information)
        {
            
            if (String.IsNullOrWhiteSpace(sourceModelImageFile)) return null;

            if (ZspSafeFileOperations.SafeFileExists(sourceModelImageFile))
                return new FileInfo(sourceModelImageFile);

            var f = information.SourceFilePath.Directory.CombineFile(sourceModelImageFile);
            if (!f.SafeExists()) return null;

            return f;
        }


        /// <summary>
        /// Columns one to six are fixed positions, so the start column of the used range plays no
        /// part.
        /// </summary>
        static ArticleInOneRowModel makeModelForRow(ExcelWorksheet sheet, int row)
        {
            return new ArticleInOneRowModel()
            {
                Name = sheet.Cells[row, 1].GetValue<string>(),
                Number = sheet.Cells[row, 2].GetValue<string>(),
                ShortDescription = sheet.Cells[row, 3].GetValue<string>(),
                Description = sheet.Cells[row, 4].GetValue<string>(),
                Price = sheet.Cells[row, 5].GetValue<decimal>(),
                ImageFile = sheet.Cells[row, 6].GetValue<string>()
            };
        }

        private sealed class ArticleInOneRowModel
        {
            public String Name { get; set; }
            public String Number { get; set; }
            public String ShortDescription { get; set; }
            public String Description { get; set; }
            public decimal Price { get; set; }
            public string ImageFile { get; set; }
        }

    }
}
