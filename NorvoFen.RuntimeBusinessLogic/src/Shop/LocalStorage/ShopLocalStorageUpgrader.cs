/*
 * Brings a shop's SQLite store up to the schema this build expects. A new store gets its tables
 * created from the model types, and an existing one is moved forward one version at a time. The
 * target version is the highest number among the private performUpdateToVersionNNN methods, and
 * the current version is kept as the LocalDatabaseVersion row of InternalSettings.
 * checkUpdateTables calls doUpgradeDatabase over and over; each call invokes by reflection only
 * the step just above the given version and records the new version at once, so a later failure
 * leaves the earlier steps recorded. Exceptions go through per-version and total error counters
 * that decide whether to rethrow or skip ahead, and with the current limits of zero every
 * exception is rethrown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Tools.Text;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Common;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.ManyToMany;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Prepared;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Preparation.All;
using NorvoFen.RuntimeBusinessLogic.Shop.Rendering;

namespace NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage
{
    /// <summary>
    /// Each instance works on one store through the connection passed in. Callers use only
    /// CheckCreateOrUpgrade, and everything else is reached from there.
    /// </summary>
    sealed class ShopLocalStorageUpgrader
    {
        /// <summary>
        /// Lazy, so the reflection scan of the step method names runs once per process, on the
        /// first read of LatestDatabaseVersion.
        /// </summary>
        private static readonly Lazy<int> LatestDatabaseVersionValue = new Lazy<int>(GetLatestDatabaseVersion);
        private ShopContext _context;
        private SQLiteConnectionWrapper _db;
        private bool _isNew;
        private FileInfo _filePath;
        /// <summary>
        /// Number of outer passes in checkUpdateTables; with 1 the pass body runs once, so its
        /// final break makes no difference.
        /// </summary>
        private const int MaxLoopRetryCount = 1;
        /// <summary>
        /// Compared with "&gt;", so a limit of 0 means the first exception recorded for a version
        /// is already too many and is rethrown.
        /// </summary>
        private const int MaxErrorCountPerVersion = 0;
        /// <summary>
        /// Same "&gt;" rule over all versions in one pass; 0 rethrows on the first error that
        /// reaches handleGlobalDBException.
        /// </summary>
        private const int MaxTotalErrorCount = 0;
        /// <summary>
        /// Failure counts keyed by the stored version at the moment of failure, that is, the
        /// version being upgraded from; the dictionary lives as long as this instance.
        /// </summary>
        private readonly Dictionary<int, int> _errorCounts;
        /// <summary>
        /// Set by doUpgradeDatabase when a step returns null or a value ConvertHelper.ToBoolean
        /// treats as true; read once after the step loop of a pass.
        /// </summary>
        private bool _wantPerformOneTimeUpdateAfter;
        /// <summary>
        /// Reset at the start of each outer pass and raised only in handleGlobalDBException.
        /// </summary>
        private int _totalErrorCount;

        /// <summary>
        /// Called once per pass, before the first step, and only when an upgrade is pending.
        /// </summary>
        private void performOneTimeUpdateBefore()
        {
        }

        /// <summary>
        /// Called after the step loop of a pass, only if some step asked for it through its return
        /// value.
        /// </summary>
        private void performOneTimeUpdateAfter()
        {
        }

        /// <summary>
        /// Steps are found only by reflection, under the name performUpdateToVersion followed by
        /// the version padded to three digits, so renaming a step or making it static or public
        /// drops it from GetLatestDatabaseVersion's scan. A false result still lets the version
        /// advance; it only leaves the after-update hook unrequested.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion001()
        {
            return false;
        }

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion002()
        {
            // SQLite rejects ADD COLUMN for a column that already exists, and a step runs again
            // whenever its version was not stored, so each column is added only after this check.
            if (!_db.Conn.DoesColumnExist("ArticleLanguages", "DescriptionRendered"))
            {
                _db.Conn.Execute("ALTER TABLE ArticleLanguages ADD COLUMN DescriptionRendered TEXT");
                // A newly added column is NULL in existing rows; copying the raw Description gives
                // every existing row a rendered value.
                _db.Conn.Execute("UPDATE ArticleLanguages SET DescriptionRendered = Description WHERE DescriptionRendered IS NULL");
            }

            if (!_db.Conn.DoesColumnExist("ArticleLanguages", "ShortDescriptionRendered"))
            {
                _db.Conn.Execute("ALTER TABLE ArticleLanguages ADD COLUMN ShortDescriptionRendered TEXT");
                _db.Conn.Execute("UPDATE ArticleLanguages SET ShortDescriptionRendered = ShortDescription WHERE ShortDescriptionRendered IS NULL");
            }

            return false;
        }

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion003()
        {
            // No backfill, so existing option values keep a NULL OrderPosition.
            if (!_db.Conn.DoesColumnExist("ArticleOptionValues", "OrderPosition"))
            {
                _db.Conn.Execute("ALTER TABLE ArticleOptionValues ADD COLUMN OrderPosition integer");
            }

            return false;
        }

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion004()
        {
            return false;
        }

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion005()
        {
            return false;
        }

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion006()
        {
            // Settings columns get explicit values after being added: UseStockManagement 0,
            // AllowOrdersWithZeroInStock 0, ShowHelpMenu 1.
            if (!_db.Conn.DoesColumnExist("Settings", "UseStockManagement"))
            {
                _db.Conn.Execute("ALTER TABLE Settings ADD COLUMN UseStockManagement integer");
                _db.Conn.Execute("UPDATE Settings SET UseStockManagement = 0");
            }

            if (!_db.Conn.DoesColumnExist("Settings", "AllowOrdersWithZeroInStock"))
            {
                _db.Conn.Execute("ALTER TABLE Settings ADD COLUMN AllowOrdersWithZeroInStock integer");
                _db.Conn.Execute("UPDATE Settings SET AllowOrdersWithZeroInStock = 0");
            }

            if (!_db.Conn.DoesColumnExist("Settings", "ShowHelpMenu"))
            {
                _db.Conn.Execute("ALTER TABLE Settings ADD COLUMN ShowHelpMenu integer");
                _db.Conn.Execute("UPDATE Settings SET ShowHelpMenu = 1");
            }

            // Unlike the Settings columns, the two article stock columns stay NULL in existing
            // rows; only FreeShipping is set, to 0.
            if (!_db.Conn.DoesColumnExist("Articles", "UseStockManagement"))
            {
                _db.Conn.Execute("ALTER TABLE Articles ADD COLUMN UseStockManagement integer");
            }

            if (!_db.Conn.DoesColumnExist("Articles", "AllowOrdersWithZeroInStock"))
            {
                _db.Conn.Execute("ALTER TABLE Articles ADD COLUMN AllowOrdersWithZeroInStock integer");
            }

            if (!_db.Conn.DoesColumnExist("Articles", "FreeShipping"))
            {
                _db.Conn.Execute("ALTER TABLE Articles ADD COLUMN FreeShipping integer");
                _db.Conn.Execute("UPDATE Articles SET FreeShipping = 0");
            }

            return false;
        }
        
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion007()
        {
            // Runs the version 6 checks again; since each of them is guarded, only columns that
            // are still missing get added.
            performUpdateToVersion006();
            return false;
        }
        
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion008()
        {
            if (!_db.Conn.DoesColumnExist("LegalEntities", "PrivacyPageOid"))
            {
                _db.Conn.Execute("ALTER TABLE LegalEntities ADD COLUMN PrivacyPageOid TEXT");
                _db.Conn.Execute("UPDATE LegalEntities SET PrivacyPageOid = null");
            }
            return false;
        }

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion009()
        {
            if (!_db.Conn.DoesColumnExist("PreparedImages", "RawContentFileName"))
            {
                _db.Conn.Execute("ALTER TABLE PreparedImages ADD COLUMN RawContentFileName TEXT");
                // Runs only in the same call that adds the column, so the image preparation for
                // the store file happens once per store.
                new ShopPreparedImageController(_context).PrepareAllImages(_filePath, null);
            }
            return false;
        }

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion010()
        {
            // Four SEO columns on articles and categories, each added on its own check and left
            // NULL in existing rows.
            if (!_db.Conn.DoesColumnExist("ArticleLanguages", "SeoName"))
            {
                _db.Conn.Execute("ALTER TABLE ArticleLanguages ADD COLUMN SeoName TEXT");
            }
            if (!_db.Conn.DoesColumnExist("ArticleLanguages", "SeoDescription"))
            { 
                _db.Conn.Execute("ALTER TABLE ArticleLanguages ADD COLUMN SeoDescription TEXT");
            }
            if (!_db.Conn.DoesColumnExist("CategoryLanguages", "SeoName"))
            {
                _db.Conn.Execute("ALTER TABLE CategoryLanguages ADD COLUMN SeoName TEXT");
            }
            if (!_db.Conn.DoesColumnExist("CategoryLanguages", "SeoDescription"))
            {
                _db.Conn.Execute("ALTER TABLE CategoryLanguages ADD COLUMN SeoDescription TEXT");
            }
            return false;
        }

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion011()
        {
            if (!_db.Conn.DoesColumnExist("CategoryLanguages", "DescriptionRendered"))
            {
                _db.Conn.Execute("ALTER TABLE CategoryLanguages ADD COLUMN DescriptionRendered TEXT");
                // Same pattern as the article step for version 2: existing category rows get their
                // raw Description as the rendered text.
                _db.Conn.Execute("UPDATE CategoryLanguages SET DescriptionRendered = Description WHERE DescriptionRendered IS NULL");
            }
            return false;
        }

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion012()
        {
            if (!_db.Conn.DoesColumnExist("Settings", "ReCaptchaWebsiteKey"))
            {
                // Both key columns are left NULL until the settings are saved with values.
                _db.Conn.Execute("ALTER TABLE Settings ADD COLUMN ReCaptchaWebsiteKey TEXT");
            }
            if (!_db.Conn.DoesColumnExist("Settings", "ReCaptchaSecretKey"))
            {
                _db.Conn.Execute("ALTER TABLE Settings ADD COLUMN ReCaptchaSecretKey TEXT");
            }
            return false;
        }

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion013()
        {
            // The same set of columns goes onto both tables. The names come from this fixed array
            // and are concatenated into the statements.
            var tableNames = new[] { "Articles", "ArticleVariants" };
            foreach (var tableName in tableNames)
            {
                if (!_db.Conn.DoesColumnExist(tableName, "UseGrundpreis"))
                {
                    _db.Conn.Execute("ALTER TABLE " + tableName + " ADD COLUMN UseGrundpreis integer");
                    _db.Conn.Execute("UPDATE " + tableName + " SET UseGrundpreis = 0");
                }
                if (!_db.Conn.DoesColumnExist(tableName, "GrundpreisMasseinheitValue"))
                {
                    // Numeric value columns are set to 0 after being added, while the TEXT unit
                    // columns stay NULL.
                    _db.Conn.Execute("ALTER TABLE " + tableName + " ADD COLUMN GrundpreisMasseinheitValue float");
                    _db.Conn.Execute("UPDATE " + tableName + " SET GrundpreisMasseinheitValue = 0");
                }
                if (!_db.Conn.DoesColumnExist(tableName, "GrundpreisMasseinheitUnit"))
                {
                    _db.Conn.Execute("ALTER TABLE " + tableName + " ADD COLUMN GrundpreisMasseinheitUnit TEXT");
                }
                if (!_db.Conn.DoesColumnExist(tableName, "GrundpreisBasiseinheitValue"))
                {
                    _db.Conn.Execute("ALTER TABLE " + tableName + " ADD COLUMN GrundpreisBasiseinheitValue float");
                    _db.Conn.Execute("UPDATE " + tableName + " SET GrundpreisBasiseinheitValue = 0");
                }
                if (!_db.Conn.DoesColumnExist(tableName, "GrundpreisBasiseinheitUnit"))
                {
                    _db.Conn.Execute("ALTER TABLE " + tableName + " ADD COLUMN GrundpreisBasiseinheitUnit TEXT");
                }

                if (!_db.Conn.DoesColumnExist(tableName, "LatestCalculationResultValue1"))
                {
                    _db.Conn.Execute("ALTER TABLE " + tableName + " ADD COLUMN LatestCalculationResultValue1 float");
                    _db.Conn.Execute("UPDATE " + tableName + " SET LatestCalculationResultValue1 = 0");
                }
                if (!_db.Conn.DoesColumnExist(tableName, "LatestCalculationResultUnit1"))
                {
                    _db.Conn.Execute("ALTER TABLE " + tableName + " ADD COLUMN LatestCalculationResultUnit1 TEXT");
                }

                if (!_db.Conn.DoesColumnExist(tableName, "LatestCalculationResultValue2"))
                {
                    _db.Conn.Execute("ALTER TABLE " + tableName + " ADD COLUMN LatestCalculationResultValue2 float");
                    _db.Conn.Execute("UPDATE " + tableName + " SET LatestCalculationResultValue2 = 0");
                }
                if (!_db.Conn.DoesColumnExist(tableName, "LatestCalculationResultUnit2"))
                {
                    _db.Conn.Execute("ALTER TABLE " + tableName + " ADD COLUMN LatestCalculationResultUnit2 TEXT");
                }
            }
            return false;
        }
        
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion014()
        {
            // Becomes true when at least one of the two stored passwords is rewritten; only then
            // are the outputs marked dirty.
            var needRenderOnNextFlush = false;

            // Passwörter in der Datenbank migrieren
            string encryptedBackendPassword = _db.Conn.ExecuteScalar<string>("SELECT BackendPassword FROM Settings");
            // ExecuteScalar returns the BackendPassword of the first Settings row; a null or empty
            // value skips the rewrite.
            if (!string.IsNullOrEmpty(encryptedBackendPassword))
            {
                string decryptedBackendPassword;
                try
                {
                    // A decryption failure is turned into an empty string, so a value that cannot
                    // be decrypted is left in the table unchanged.
                    decryptedBackendPassword = StringHelper.DecryptString(encryptedBackendPassword, false);
                }
                catch
                {
                    decryptedBackendPassword = string.Empty;
                }

                if (!string.IsNullOrEmpty(decryptedBackendPassword))
                {
                    // The decrypted text is stored again through Rot13Verschluesseln; the UPDATE
                    // has no WHERE, so every Settings row gets this value.
                    string rot13EncodedBackendPassword = ProducerStringHelper.Rot13Verschluesseln(decryptedBackendPassword);
                    _db.Conn.Execute("UPDATE Settings SET BackendPassword = ?", rot13EncodedBackendPassword);
                    needRenderOnNextFlush = true;
                }
            }

            // Same three cases for the SMTP password option: missing or empty, not decryptable
            // (left unchanged), or rewritten.
            string encryptedSomeEmailPassword = _db.Conn.ExecuteScalar<string>("SELECT Value FROM OptionValues WHERE Key = 'email-smtp-password'");
            if (!string.IsNullOrEmpty(encryptedSomeEmailPassword))
            {
                string decryptedSomeEmailPassword;
                try
                {
                    decryptedSomeEmailPassword = StringHelper.DecryptString(encryptedSomeEmailPassword, false);
                }
                catch
                {
                    decryptedSomeEmailPassword = string.Empty;
                }

                if (!string.IsNullOrEmpty(decryptedSomeEmailPassword))
                {
                    string rot13EncodedSomeEmailPassword = ProducerStringHelper.Rot13Verschluesseln(decryptedSomeEmailPassword);
                    _db.Conn.Execute("UPDATE OptionValues SET Value = ? WHERE Key = 'email-smtp-password'", rot13EncodedSomeEmailPassword);
                    needRenderOnNextFlush = true;
                }
            }


            if (needRenderOnNextFlush)
            {
                // Dafür sorgen, dass alles neu gerendert wird
                var dirtyController = new ShopDirtyController(_context, true);
                // Both the local database and the shop server backend are flagged for all output
                // flavors, with the same reason text.
                dirtyController.SetDirty(OutputFlavor.All, true, ShopDirtyItem.LocalDatabase, "Kennwörter wurden neu verschlüsselt.");
                dirtyController.SetDirty(OutputFlavor.All, true, ShopDirtyItem.ShopServerBackend, "Kennwörter wurden neu verschlüsselt.");
            }

            // Returns false even after a rewrite, so this step does not request the after-update
            // hook.
            return false;
        }

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion015()
        {
            // The ?? throw stops with InvalidOperationException before the repair if no connection
            // is open.
            int repairedRows = ShopDecimalStorageRepair.Repair(_db.Conn ?? throw new InvalidOperationException("Die Shop-Datenbank ist nicht geöffnet."));
            if (repairedRows > 0)
            {
                LogAndTraceHelper.LogInfo($"Es wurden {repairedRows} ungültige numerische Werte in der Shop-Datenbank repariert.");
            }
            // The result requests the after-update hook only when something was repaired: 3
            // repaired rows log a message and return true, while 0 returns false.
            return repairedRows > 0;
        }

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion016()
        {
            // The same schema routine runs at versions 16, 18 and 19, so a store at version 15
            // runs it three times in three separate steps.
            ShopGuaranteeSchema.Upgrade(_db.Conn ?? throw new InvalidOperationException("Die Shop-Datenbank ist nicht geöffnet."));
            return true;
        }

        /// <summary>
        /// Calls CreateTable for ShopSettingsModel on an existing store and always requests the
        /// after-update hook.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion017()
        {
            (_db.Conn ?? throw new InvalidOperationException("Die Shop-Datenbank ist nicht geöffnet.")).CreateTable<ShopSettingsModel>();
            return true;
        }

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion018()
        {
            ShopGuaranteeSchema.Upgrade(_db.Conn ?? throw new InvalidOperationException("Die Shop-Datenbank ist nicht geöffnet."));
            return true;
        }

        [Obfuscation(Exclude = true)]
        private object performUpdateToVersion019()
        {
            ShopGuaranteeSchema.Upgrade(_db.Conn ?? throw new InvalidOperationException("Die Shop-Datenbank ist nicht geöffnet."));
            return true;
        }

        /// <summary>
        /// isNew decides between creating and upgrading. filePath is used in log messages and in
        /// the image step of version 9. Error counts start empty for each instance.
        /// </summary>
        public ShopLocalStorageUpgrader(ShopContext context, SQLiteConnectionWrapper db, bool isNew, FileInfo filePath)
        {
            _context = context;
            _db = db;
            _isNew = isNew;
            _filePath = filePath;
            _errorCounts = new Dictionary<int, int>();
        }

        /// <summary>
        /// Throws ArgumentNullException when no connection is open, then calls CreateTable for each
        /// model type.
        /// </summary>
        private void createTables()
        {
            if (_db.Conn == null)
                throw new ArgumentNullException("Conn");

            _db.Conn.CreateTable<ShopInternalSettingsModel>();
            _db.Conn.CreateTable<ShopSettingsModel>();

            _db.Conn.CreateTable<ShopOptionValueModel>();

            _db.Conn.CreateTable<ShopPaymentMethodModel>();
            _db.Conn.CreateTable<ShopPaymentMethodLanguageModel>();

            _db.Conn.CreateTable<ShopLegalEntityModel>();

            _db.Conn.CreateTable<ShopShipmentCostSetModel>();
            _db.Conn.CreateTable<ShopShipmentCostModel>();
            _db.Conn.CreateTable<ShopShipmentCostSetLanguageModel>();

            _db.Conn.CreateTable<ShopTextModel>();
            _db.Conn.CreateTable<ShopTextLanguageModel>();

            _db.Conn.CreateTable<ShopArticleAttributeSetModel>();
            _db.Conn.CreateTable<ShopArticleAttributeModel>();
            _db.Conn.CreateTable<ShopArticleAttributeLanguageModel>();
            _db.Conn.CreateTable<ShopArticleAttributeValueModel>();
            _db.Conn.CreateTable<ShopArticleAttributeValueLanguageModel>();

            _db.Conn.CreateTable<ShopCategoryModel>();
            _db.Conn.CreateTable<ShopCategoryLanguageModel>();

            _db.Conn.CreateTable<ShopDiscountModel>();
            _db.Conn.CreateTable<ShopDiscountLanguageModel>();

            _db.Conn.CreateTable<ShopArticleModel>();
            _db.Conn.CreateTable<ShopArticleImageModel>();
            _db.Conn.CreateTable<ShopArticleLanguageModel>();
            _db.Conn.CreateTable<ShopArticlesCategoriesModel>();

            _db.Conn.CreateTable<ShopArticleOptionModel>();
            _db.Conn.CreateTable<ShopArticleOptionLanguageModel>();
            _db.Conn.CreateTable<ShopArticleOptionValueModel>();
            _db.Conn.CreateTable<ShopArticleOptionValueLanguageModel>();

            _db.Conn.CreateTable<ShopArticleVariantModel>();
            _db.Conn.CreateTable<ShopArticleVariantLanguageModel>();

            _db.Conn.CreateTable<ShopArticleOptionValuesArticleVariantsModel>();
            _db.Conn.CreateTable<ShopDiscountsArticlesModel>();
            _db.Conn.CreateTable<ShopDiscountsCategoriesModel>();

            _db.Conn.CreateTable<ShopCategoriesArticleAttributesModel>();

            _db.Conn.CreateTable<ShopPreparedImageModel>();
            _db.Conn.CreateTable<ShopPreparedFileModel>();
            _db.Conn.CreateTable<ShopPreparedPageModel>();
            _db.Conn.CreateTable<ShopPreparedArticleModel>();
            _db.Conn.CreateTable<ShopPreparedTextModel>();
            _db.Conn.CreateTable<ShopPreparedOptionValueModel>();
        }

        /// <summary>
        /// <para>Creates or upgrades the shop.</para>
        /// </summary>
        /// <returns><c>true</c> if an upgrade was applied. <c>false</c> if nothing was done to the database to get the database up to date.</returns>
        public bool CheckCreateOrUpgrade()
        {
            // A new store gets its tables created and reports true without running any upgrade
            // step.
            if (_isNew)
            {
                createTables();
                return true;
            }
            else
            {
                return checkUpdateTables();
            }
        }

        /// <summary>
        /// Every read queries InternalSettings again, so the value always reflects the latest
        /// write. The setter deletes and then inserts, which leaves one LocalDatabaseVersion row;
        /// with no connection, both statements are skipped.
        /// </summary>
        private int currentDatabaseVersion
        {
            get
            {
                return ConvertHelper.ToInt32(_db.Conn?.ExecuteScalar<string>(@"SELECT [Value]
                        FROM [InternalSettings]
                        WHERE [Name]='LocalDatabaseVersion'"));
            }
            set
            {
                _db.Conn?.Execute(@"DELETE
                    FROM [InternalSettings]
                    WHERE [Name]='LocalDatabaseVersion'");

                _db.Conn?.Execute($@"INSERT
                    INTO [InternalSettings]
                    ([Name], [Value])
                    VALUES
                    ('LocalDatabaseVersion', '{value}')");
            }
        }

        /// <summary>
        /// Currently 19, the highest step number among the methods shown.
        /// </summary>
        private static int LatestDatabaseVersion => LatestDatabaseVersionValue.Value;

        /// <summary>
        /// Offset 0 tests the stored version as it is; this call also throws for a store newer than
        /// this build.
        /// </summary>
        private bool NeedUpgradeDatabase => CheckNeedUpgradeDatabase(0);

        /// <summary>
        /// Also the lower bound of the step scan in doUpgradeDatabase, which starts at version 1.
        /// </summary>
        private static int minimumAllowedDatabaseVersion => 0;

        /// <summary>
        /// <para>Checks and upgrades the local storage</para>
        /// </summary>
        /// <returns><c>true</c> if a database upgrade was done; <c>false</c> if no upgrade was done.</returns>
        private bool checkUpdateTables()
        {
            // With a minimum of 0, only a negative stored version gets here.
            if (currentDatabaseVersion < minimumAllowedDatabaseVersion)
            {
                throw new ApplicationException($"Die aktuelle Datenbankversion ist {currentDatabaseVersion}. Die minimal erlaubte Version ist {minimumAllowedDatabaseVersion}. Bitte öffnen Sie das Projekt in einer vorherigen Version von NorvoFen. Öffnen Sie anschließend das Projekt in dieses Version von NorvoFen.");
            }

            var databaseUpgraded = false;

            for (var retryCount = 0; retryCount < MaxLoopRetryCount; retryCount++)
            {
                _totalErrorCount = 0;

                // This check runs before any step, so a store newer than this build throws here.
                if (NeedUpgradeDatabase)
                    performOneTimeUpdateBefore();

                var versionOffset = 0;
                // Baseline for telling whether an error was tolerated during this pass.
                var totalErrorCountBefore = _totalErrorCount;

                // Each iteration applies one step. Example: stored 14 and latest 19 give five
                // iterations (steps 15 to 19), and after step 19 the check returns false.
                while (CheckNeedUpgradeDatabase(versionOffset))
                {
                    // Try to do the upgrade in a loop.
                    // If an error occurs, it is tolerated and the upgrade is tried again until an
                    // upgrade is not possible anymore.
                    try
                    {
                        // The offset moves the start past versions whose step failed and was
                        // tolerated. The error count is compared with the baseline taken before
                        // the loop, so once one error has been tolerated in a pass, every later
                        // step in that pass raises the offset again instead of resetting it.
                        // doUpgradeDatabase already records the version after its step, so the
                        // write in the success branch happens only if the stored value is still
                        // lower.
                        var resultingDbVersion
                            = doUpgradeDatabase(currentDatabaseVersion + versionOffset, LatestDatabaseVersion);
                        
                        // We set the current database version immediately (without waiting that all
                        // upgrades are completed) because really strange behaviour have been
                        // observed with the shop. Because nobody has been able to find out why
                        // specific exceptions happen (a NullReferenceException when the Conn object
                        // is NULL; with that object not being NULL) we now better save the database
                        // upgrade information as soon as possible to bypass any unknown problems.
                        if (_totalErrorCount <= totalErrorCountBefore)
                        {
                            // No error occured so don't increase versionOffset when in loop
                            versionOffset = 0;

                            // Remember what version we are on
                            if (resultingDbVersion != 0 && resultingDbVersion > currentDatabaseVersion)
                                currentDatabaseVersion = resultingDbVersion;
                        }
                        else
                        {
                            // An error occured after some errors before so increase the version
                            // offset and try to upgrade version by version...
                            versionOffset++;
                        }

                        // Set only when a step returned without an exception.
                        databaseUpgraded = true;
                    }
                    catch (TargetInvocationException tiex)
                    {
                        // InvokeMember wraps an exception thrown inside a step, so the inner
                        // exception is the one counted. "throw" rethrows the wrapper, and a
                        // wrapper without an inner exception is rethrown without being counted.
                        var dbException = tiex.InnerException;
                        if (dbException != null)
                        {
                            if (handleLocalDBException(dbException))
                                throw;
                            else
                                versionOffset++;
                        }
                        else
                        {
                            throw;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Catches exceptions that do not come from inside a step. Example: a
                        // method named performUpdateToVersion20 counts as version 20, but the
                        // lookup for "performUpdateToVersion020" fails, and that
                        // MissingMethodException lands here.
                        if (handleLocalDBException(ex))
                            throw;
                        else
                            versionOffset++;
                    }
                }   // while (CheckNeedUpgradeDatabase(versionOffset))

                // Runs after all pending steps of this pass, whether they succeeded or were
                // skipped.
                if (_wantPerformOneTimeUpdateAfter)
                    performOneTimeUpdateAfter();

                // Don't repeat...
                if (_totalErrorCount <= 0)
                    break;

            }   // for (var retryCount = 0; retryCount < MaxLoopRetryCount; retryCount++)

            // False when the store was already current and no step ran.
            return databaseUpgraded;
        }   // private bool checkUpdateTables()

        /// <summary>
        /// Returns true when the caller must rethrow. Counts the failure against the version the
        /// store is being upgraded from, since a failed step never records its own version.
        /// </summary>
        private bool handleLocalDBException(Exception dbx)
        {
            LogAndTraceHelper.LogError(dbx, "Caught DbException while upgrading project.");

            // TryGetValue leaves 0 for a version with no earlier failure.
            _errorCounts.TryGetValue(currentDatabaseVersion, out var numberErrors);

            numberErrors++;
            _errorCounts[currentDatabaseVersion] = numberErrors;

            // With a limit of 0, the first failure makes the count 1 and 1 > 0, so true is
            // returned and handleGlobalDBException is not reached under the current limits.
            if (numberErrors > MaxErrorCountPerVersion)
            {
                LogAndTraceHelper.LogError(dbx, $"Too ({numberErrors} of {MaxErrorCountPerVersion} allowed) often caught " +
                        $"DbException for upgrading version {currentDatabaseVersion} to {currentDatabaseVersion + 1}. " +
                        "Letting exception pass through now.");
                return true;
            }
            else if (handleGlobalDBException(dbx))
            {
                return true;
            }
            else
            {
                LogAndTraceHelper.LogError(dbx,
                    $"Ignoring DbException ({numberErrors} of {MaxErrorCountPerVersion} allowed " +
                        $"times) for upgrading version {currentDatabaseVersion} to {currentDatabaseVersion + 1}. ");
                return false;
            }
        }

        /// <summary>
        /// Counts failures across all versions in the current pass; true means the caller rethrows.
        /// </summary>
        private bool handleGlobalDBException(Exception dbx)
        {
            LogAndTraceHelper.LogError(dbx, "Caught DbException while upgrading project.");

            _totalErrorCount++;

            if (_totalErrorCount > MaxTotalErrorCount)
            {
                LogAndTraceHelper.LogError(dbx, $"Maximum total error count reached ({_totalErrorCount} of {MaxTotalErrorCount} allowed) often caught while upgrading " +
                        $"version {currentDatabaseVersion} to {currentDatabaseVersion + 1}. " +
                        "Letting exception pass through now.");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks if the local database has to be upgraded.
        /// </summary>
        /// <returns><c>true</c> if the database needs an upgrade.</returns>
        private bool CheckNeedUpgradeDatabase(int versionOffset)
        {
            // Example with latest 19: stored 18 and offset 0 give true, stored 19 gives false, and
            // stored 20 (or 18 plus offset 2) throws.
            var curDbVersion = currentDatabaseVersion + versionOffset;
            var latestDbVersion = LatestDatabaseVersion;

            if (curDbVersion > latestDbVersion)
            {
                throw(new ZpRuntimeBusinessLogicException(
                    $"Sie können keine Datenbank der Version {curDbVersion} öffnen, weil sie neuer ist als Version {latestDbVersion}. " +
                    "Bitte aktualisieren Sie Ihre Anwendung."));
            }
            return (curDbVersion < latestDbVersion);
        }

        /// <summary>
        /// Performs the upgrading of the local database by calling the upgrade method for the
        /// next version above the current one.
        /// </summary>
        private int doUpgradeDatabase(int currentVersion, int latestVersion)
        {
            // Runs at most one step per call: the first version above currentVersion. Example:
            // currentVersion 14 calls performUpdateToVersion015, records 15 and returns 15. If
            // currentVersion is already at or above the latest, nothing runs and 0 is returned.
            LogAndTraceHelper.LogInfo($"About to upgrade database/project „{_filePath?.FullName}“. " +
                $"Current version is {currentVersion}, latest version is {latestVersion}...");

            var methodCallDone = false;
            var nResultingVersion = 0;

            for (var iCheckUpgradeVersion = minimumAllowedDatabaseVersion + 1;
                iCheckUpgradeVersion <= LatestDatabaseVersion;
                iCheckUpgradeVersion++)
            {
                if (!methodCallDone && currentVersion < iCheckUpgradeVersion)
                {
                    // The :000 format pads to at least three digits, so 15 becomes "015"; step
                    // method names must use the same padding.
                    var sMethodName = $"performUpdateToVersion{iCheckUpgradeVersion:000}";
                    LogAndTraceHelper.LogInfo(
                        $"Upgrade converter - About to call function „{sMethodName}“.");
                    try
                    {
                        // Called with no arguments; any exception thrown inside the step comes
                        // back as TargetInvocationException.
                        var vUpdateResult = this.GetType().InvokeMember(
                            sMethodName,
                            BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod | BindingFlags.Instance,
                            null,
                            this,
                            Array.Empty<object>());
                        // A null result or one that converts to true sets the after-update flag; a
                        // false result leaves it as it was.
                        if (vUpdateResult == null)
                        {
                            _wantPerformOneTimeUpdateAfter = true;
                        }
                        else
                        {
                            if (ConvertHelper.ToBoolean(vUpdateResult))
                            {
                                _wantPerformOneTimeUpdateAfter = true;
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        LogAndTraceHelper.LogError(exception,
                            $"Upgrade converter - Exception calling function „{sMethodName}“.");
                        // The exception is logged and then rethrown, so the error counters in
                        // checkUpdateTables decide what happens next.
                        throw;
                    }
                    finally
                    {
                        LogAndTraceHelper.LogInfo(
                            $"Upgrade converter - Finished calling function „{sMethodName}“.");
                    }

                    // Blocks any further calls in this pass of the loop, though the loop still
                    // runs to the latest version.
                    methodCallDone = true;

                    nResultingVersion = iCheckUpgradeVersion;
                    // Records the new version right after its step succeeds, so a failure in a
                    // later step does not repeat this one.
                    if (nResultingVersion != 0 && nResultingVersion > currentDatabaseVersion)
                        currentDatabaseVersion = nResultingVersion;
                }
            }   // for (...)

            LogAndTraceHelper.LogInfo($"Finished upgrading database/project „{_filePath?.FullName}“ to version {nResultingVersion}.");
            return nResultingVersion;
        }

        // Bestimmt die höchste von diesem Computer unterstützte Shop-Version anhand der
        // Methoden-Namen dieser Klasse: performUpdateToVersionXXX
        // Dabei ist XXX eine 3-stellige Versionsnummer.
        private static int GetLatestDatabaseVersion()
        {
            // Stays 0 if no method matches, and then no upgrade is ever needed.
            var latestDatabaseVersion = 0;

            foreach (MethodInfo methodInfo in typeof(ShopLocalStorageUpgrader).GetMethods(
                BindingFlags.Instance | BindingFlags.NonPublic))
            {

                // The prefix test ignores case, while doUpgradeDatabase builds the name with the
                // exact prefix.
                if (methodInfo.Name.StartsWith(
                    "performUpdateToVersion", StringComparison.OrdinalIgnoreCase))
                {
                    var sNumber = methodInfo.Name.Substring("performUpdateToVersion".Length);
                    if (sNumber.Length > 0)
                    {
                        // Only all-digit suffixes count, so a suffix such as "01a" is ignored,
                        // while leading zeros are fine: "019" parses to 19.
                        if (sNumber.All(char.IsDigit) &&
                            int.TryParse(sNumber,
                                NumberStyles.Integer,
                                CultureInfo.InvariantCulture,
                                out var fileVersion) &&
                                fileVersion > latestDatabaseVersion)
                        {
                            latestDatabaseVersion = fileVersion;
                        }
                    }
                }   // if (methodInfo.Name.StartsWith("performUpdateToVersion", StringComparison.OrdinalIgnoreCase))
            }   // foreach (MethodInfo methodInfo in typeof(ShopLocalStorageUpgrader).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic))

            return latestDatabaseVersion;
        }
    }
}
