/*
 * Brings the shop database schema up to date each time it is opened, and moves guarantee data from
 * older shapes into per-language and per-legal-entity rows. Upgrade records which columns existed
 * before sqlite-net's CreateTable calls add missing ones, then runs the one-time migrations that
 * depend on that earlier state. MaterializeIndependentSettings runs once per database, guarded by
 * a marker row. EnsureLocalizedDefaults runs on every call and fills gaps without overwriting rows
 * that already carry a mode.
 */
namespace NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;

using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;

/// <summary>
/// Idempotente Schema- und Guarantee-Owner-Pruefung beim Shop-DB-Oeffnen.
/// </summary>
public static class ShopGuaranteeSchema
{
    /// <summary>
    /// Name of the InternalSettings row whose presence records that the global guarantee settings
    /// were already copied onto the legal entities; only its count is read, never its value.
    /// </summary>
    private const string IndependentSettingsMarker = "GuaranteeIndependentSettingsV1";

    public static void Upgrade(SQLite.SQLiteConnection connection)
    {
        // Both probes must run before the CreateTable calls below, which add missing columns;
        // afterwards the columns would always exist and the pending migrations would go
        // undetected.
        var hadPhysicalGoodsColumn = connection.GetTableInfo("Articles").Any(column => column.Name == "IsPhysicalGoods");
        var hadLocalizedMode = connection.GetTableInfo("ArticleLanguages").Any(column => column.Name == "LocalizedGaranMode");
        // CreateTable creates each table, or adds the columns its model declares but the table
        // lacks; existing rows keep their data.
        connection.CreateTable<ShopSettingsModel>();
        connection.CreateTable<ShopLegalEntityModel>();
        connection.CreateTable<ShopArticleModel>();
        connection.CreateTable<ShopArticleVariantModel>();
        connection.CreateTable<ShopArticleLanguageModel>();
        connection.CreateTable<ShopArticleVariantLanguageModel>();
        // The column was just added, so every existing article is marked as physical goods; on
        // later opens the column exists and this step is skipped.
        if (!hadPhysicalGoodsColumn)
        {
            connection.Execute("UPDATE Articles SET IsPhysicalGoods = 1");
        }

        // Runs only on the open that introduced LocalizedGaranMode, so the old article and variant
        // guarantee fields are translated once.
        if (!hadLocalizedMode)
        {
            MigrateLocalizedDocuments(connection);
        }

        MaterializeIndependentSettings(connection);

        // Runs after the migration, so rows it left at mode 0 can still receive the owner's
        // default mode.
        EnsureLocalizedDefaults(connection);
    }

    /// <summary>
    /// Copies the global guarantee settings into the override fields of every legal entity, once
    /// per database. The check and the marker insert share one transaction, so a failure midway
    /// rolls both back and the next open retries.
    /// </summary>
    private static void MaterializeIndependentSettings(SQLite.SQLiteConnection connection)
    {
        connection.CreateTable<ShopInternalSettingsModel>();
        connection.RunInTransaction(() =>
        {
            if (connection.ExecuteScalar<int>("SELECT COUNT(*) FROM InternalSettings WHERE Name = ?", IndependentSettingsMarker) > 0)
            {
                return;
            }

            var settings = connection.Table<ShopSettingsModel>().FirstOrDefault();
            foreach (var legalEntity in connection.Table<ShopLegalEntityModel>().ToList())
            {
                // ??= keeps overrides already set and fills only null ones; with no settings row
                // they get false or 0. Example: a null override with a global value of true
                // becomes true, and an override of false stays false.
                legalEntity.GuaranteeLabelsEnabledOverride ??= settings?.GuaranteeLabelsEnabled ?? false;
                legalEntity.LegalGuaranteeNoticePlacementOverride ??= settings?.LegalGuaranteeNoticePlacement ?? 0;
                legalEntity.LegalGuaranteeNoticeDisplayModeOverride ??= settings?.LegalGuaranteeNoticeDisplayMode ?? 0;
                connection.Update(legalEntity);
            }

            // Written last inside the transaction, so its existence means every entity was
            // updated.
            connection.Insert(new ShopInternalSettingsModel
            {
                Name = IndependentSettingsMarker,
                Value = "1"
            });
        });
    }

    /// <summary>
    /// For each article and variant, inserts a row for every legal-entity language it lacks, and
    /// raises existing mode-0 rows to the owner's default mode when that mode is not 0. Rows with
    /// any other mode are left alone, so repeated calls change nothing.
    /// </summary>
    public static void EnsureLocalizedDefaults(SQLite.SQLiteConnection connection)
    {
        // Blank codes are dropped and duplicates are removed ignoring case, so "de" and "DE" from
        // two entities yield one language.
        var languages = connection.Table<ShopLegalEntityModel>().ToList().Select(tenant => tenant.LanguageCode)
            .Where(code => !string.IsNullOrWhiteSpace(code))
            .Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        connection.RunInTransaction(() =>
        {
            foreach (var article in connection.Table<ShopArticleModel>().ToList())
            {
                // Loaded once per article before any insert, so rows added below are not revisited
                // by the mode-0 update.
                var rows = connection.Table<ShopArticleLanguageModel>().Where(row => row.ArticleId == article.Id).ToList();
                // Attached so that DefaultArticleGaranMode receives the article together with its
                // current language rows.
                article.Languages = rows;
                var ownerMode = ShopGuaranteeDocuments.DefaultArticleGaranMode(article);
                foreach (var language in languages)
                {
                    if (!rows.Any(row => SameLanguage(row.LanguageCode, language)))
                    {
                        var row = new ShopArticleLanguageModel
                        {
                            ArticleId = article.Id.GetValueOrDefault(),
                            LanguageCode = language,
                            LocalizedGaranMode = ownerMode
                        };
                        // When the owner has no default mode, its legacy guarantee language
                        // matches, and a legacy file or URL is set, the new row gets mode 2 and
                        // copies of those legacy values instead of mode 0.
                        if (ownerMode == 0 && SameLanguage(article.GaranLanguageCode, language) &&
                            (!string.IsNullOrWhiteSpace(article.GaranLabelFileOid) || !string.IsNullOrWhiteSpace(article.GaranTermsFileOid) ||
                             !string.IsNullOrWhiteSpace(article.GaranTermsUrl)))
                        {
                            row.LocalizedGaranMode = 2;
                            row.LocalizedGaranLabelFileOid = article.GaranLabelFileOid;
                            row.LocalizedGaranTermsFileOid = article.GaranTermsFileOid;
                            row.LocalizedGaranTermsUrl = article.GaranTermsUrl;
                            row.LocalizedGaranLanguageCode = article.GaranLanguageCode;
                        }
                        connection.Insert(row);
                    }
                }

                if (ownerMode != 0)
                {
                    foreach (var row in rows.Where(row => row.LocalizedGaranMode == 0))
                    {
                        row.LocalizedGaranMode = ownerMode;
                        connection.Update(row);
                    }
                }
            }

            // Variants follow the same steps; here the legacy copy requires variant.GaranMode 1
            // and a matching language, not a non-empty document.
            foreach (var variant in connection.Table<ShopArticleVariantModel>().ToList())
            {
                var rows = connection.Table<ShopArticleVariantLanguageModel>()
                    .Where(row => row.ArticleVariantId == variant.Id).ToList();
                variant.Languages = rows;
                var ownerMode = ShopGuaranteeDocuments.DefaultVariantGaranMode(variant);
                foreach (var language in languages)
                {
                    if (!rows.Any(row => SameLanguage(row.LanguageCode, language)))
                    {
                        var row = new ShopArticleVariantLanguageModel
                        {
                            ArticleVariantId = variant.Id.GetValueOrDefault(),
                            LanguageCode = language,
                            LocalizedGaranMode = ownerMode
                        };
                        if (ownerMode == 0 && variant.GaranMode == 1 && SameLanguage(variant.GaranLanguageCode, language))
                        {
                            row.LocalizedGaranMode = 2;
                            row.LocalizedGaranLabelFileOid = variant.GaranLabelFileOid;
                            row.LocalizedGaranTermsFileOid = variant.GaranTermsFileOid;
                            row.LocalizedGaranTermsUrl = variant.GaranTermsUrl;
                            row.LocalizedGaranLanguageCode = variant.GaranLanguageCode;
                        }
                        connection.Insert(row);
                    }
                }

                if (ownerMode != 0)
                {
                    foreach (var row in rows.Where(row => row.LocalizedGaranMode == 0))
                    {
                        row.LocalizedGaranMode = ownerMode;
                        connection.Update(row);
                    }
                }
            }
        });
    }

    /// <summary>
    /// Translates the guarantee fields that predate LocalizedGaranMode into the language rows, then
    /// moves the global legal notice onto the legal entities; rows already at a non-zero mode are
    /// skipped.
    /// </summary>
    private static void MigrateLocalizedDocuments(SQLite.SQLiteConnection connection)
    {
        foreach (var article in connection.Table<ShopArticleModel>().ToList())
        {
            foreach (var row in connection.Table<ShopArticleLanguageModel>().Where(row => row.ArticleId == article.Id).ToList())
            {
                if (row.LocalizedGaranMode != 0)
                {
                    continue;
                }

                // An article with no label file, terms file or terms URL gives mode 3. Otherwise
                // the row in the article's guarantee language gets mode 2 and copies of the
                // values; rows in other languages stay at 0 but are still written back.
                if (string.IsNullOrWhiteSpace(article.GaranLabelFileOid) && string.IsNullOrWhiteSpace(article.GaranTermsFileOid) &&
                    string.IsNullOrWhiteSpace(article.GaranTermsUrl))
                {
                    row.LocalizedGaranMode = 3;
                }
                else if (SameLanguage(article.GaranLanguageCode, row.LanguageCode))
                {
                    row.LocalizedGaranMode = 2;
                    row.LocalizedGaranLabelFileOid = article.GaranLabelFileOid;
                    row.LocalizedGaranTermsFileOid = article.GaranTermsFileOid;
                    row.LocalizedGaranTermsUrl = article.GaranTermsUrl;
                    row.LocalizedGaranLanguageCode = article.GaranLanguageCode;
                }

                connection.Update(row);
            }
        }

        foreach (var variant in connection.Table<ShopArticleVariantModel>().ToList())
        {
            foreach (var row in connection.Table<ShopArticleVariantLanguageModel>().Where(row => row.ArticleVariantId == variant.Id).ToList())
            {
                if (row.LocalizedGaranMode != 0)
                {
                    continue;
                }

                // Variant mode 0 becomes 1 and mode 2 becomes 3; any other mode gives the row in
                // the variant's guarantee language mode 2 with copies of the variant's documents.
                if (variant.GaranMode == 0)
                {
                    row.LocalizedGaranMode = 1;
                }
                else if (variant.GaranMode == 2)
                {
                    row.LocalizedGaranMode = 3;
                }
                else if (SameLanguage(variant.GaranLanguageCode, row.LanguageCode))
                {
                    row.LocalizedGaranMode = 2;
                    row.LocalizedGaranLabelFileOid = variant.GaranLabelFileOid;
                    row.LocalizedGaranTermsFileOid = variant.GaranTermsFileOid;
                    row.LocalizedGaranTermsUrl = variant.GaranTermsUrl;
                    row.LocalizedGaranLanguageCode = variant.GaranLanguageCode;
                }

                connection.Update(row);
            }
        }

        // Without a settings row or a global notice file, no legal entity changes.
        var settings = connection.Table<ShopSettingsModel>().FirstOrDefault();
        if (settings == null || string.IsNullOrWhiteSpace(settings.LegalGuaranteeNoticeFileOid))
        {
            return;
        }
        foreach (var tenant in connection.Table<ShopLegalEntityModel>().ToList())
        {
            // Every entity switches to notice source 1, but only an entity whose language matches
            // receives the file and the language code.
            tenant.LegalGuaranteeNoticeSource = 1;
            if (SameLanguage(settings.LegalGuaranteeNoticeLanguageCode, tenant.LanguageCode))
            {
                tenant.LegalGuaranteeNoticeFileOid = settings.LegalGuaranteeNoticeFileOid;
                tenant.LegalGuaranteeNoticeLanguageCode = settings.LegalGuaranteeNoticeLanguageCode;
            }

            connection.Update(tenant);
        }
    }

    /// <summary>
    /// True only when both codes are non-blank and equal after trimming, ignoring case. For
    /// example, " de " matches "DE", but null matches nothing.
    /// </summary>
    private static bool SameLanguage(string? documentLanguage, string? tenantLanguage) =>
        !string.IsNullOrWhiteSpace(documentLanguage) && !string.IsNullOrWhiteSpace(tenantLanguage) &&
        string.Equals(documentLanguage.Trim(), tenantLanguage.Trim(), StringComparison.OrdinalIgnoreCase);
}
