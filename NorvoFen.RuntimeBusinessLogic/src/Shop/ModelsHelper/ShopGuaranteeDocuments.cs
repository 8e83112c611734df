/*
 * Checks and defaults guarantee documents for a shop: tenant-level guarantee notices, plus
 * per-language label and terms files on articles and variants. Pure helpers normalize language
 * codes and file object IDs and validate mode integers. ValidateForPublishing goes through
 * tenants, then active physical articles, then their variants. It calls ValidateLocalizedSet, then
 * ValidateSet, then ValidateFiles and ValidateFile, which reads the stored file. Failures are
 * InvalidOperationException with German user messages. Article-level failures are rewrapped in
 * ShopGuaranteeValidationException, which adds the tenant, article and variant to the text.
 * GetReferencedFileOids separately collects every stored file reference from settings, tenants,
 * articles and variants.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using NorvoFen.RuntimeBusinessLogic.Shop.Controllers.Primary;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Shop.LocalStorage;
using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;

namespace NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper
{
    /// <summary>
    /// Stateless helpers; all shared data is constant or the read-only language set below.
    /// </summary>
    public static class ShopGuaranteeDocuments
    {
        public const string OfficialTemplatesUrl =
            "https://commission.europa.eu/publications/practical-guidelines-and-high-resolution-vector-files-eu-notice-and-label-product-guarantees_en";

        /// <summary>
        /// Semicolon-separated patterns for the same extensions that ValidateFile accepts for
        /// non-PDF files.
        /// </summary>
        public const string LabelFileTypes = "*.png;*.jpg;*.jpeg";
        /// <summary>
        /// Evaluates to 10,485,760 bytes, which the size message in ValidateFile rounds to about
        /// 10,5 MB; the limit is applied per file.
        /// </summary>
        public const long MaxFileBytes = 10 * 1024 * 1024;

        /// <summary>
        /// Primary language subtags compared case-insensitively, so "DE" also matches; only
        /// ResolveOfficialNoticeLanguage reads this set.
        /// </summary>
        static readonly HashSet<string> OfficialNoticeLanguages = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "bg", "cs", "da", "de", "el", "en", "es", "et", "fi", "fr", "ga",
            "hr", "hu", "it", "lt", "lv", "mt", "nl", "pl", "pt", "ro", "sk", "sl", "sv"
        };

        /// <summary>
        /// Returns 0 as soon as any guarantee data exists on the article itself or on any language
        /// row, and 3 otherwise. A language row counts when its mode is 2 or it holds any file, URL
        /// or alternative text. A null Languages list yields false through the "== true"
        /// comparison.
        /// </summary>
        public static int DefaultArticleGaranMode(ShopArticleModel article)
        {
            if (HasDocuments(article.GaranLabelFileOid, article.GaranTermsFileOid, article.GaranTermsUrl))
                return 0;

            if (article.Languages?.Any(row => row.LocalizedGaranMode == 2 ||
                                              HasDocuments(row.LocalizedGaranLabelFileOid, row.LocalizedGaranTermsFileOid,
                                                           row.LocalizedGaranTermsUrl, row.LocalizedGaranAlternativeText)) == true)
                return 0;

            return 3;
        }

        /// <summary>
        /// Order matters here: language rows are checked first, so they win over the variant's own
        /// GaranMode. A variant with GaranMode 2 but no localized data gets 3, and GaranMode 1 or
        /// any variant-level document gives 0. With nothing set the result is 1. Example: GaranMode
        /// 0, no files, no languages → 1.
        /// </summary>
        public static int DefaultVariantGaranMode(ShopArticleVariantModel variant)
        {
            if (variant.Languages?.Any(row => row.LocalizedGaranMode == 2 ||
                                              HasDocuments(row.LocalizedGaranLabelFileOid, row.LocalizedGaranTermsFileOid,
                                                           row.LocalizedGaranTermsUrl, row.LocalizedGaranAlternativeText)) == true)
                return 0;
            if (variant.GaranMode == 2) return 3;
            if (variant.GaranMode == 1 ||
                HasDocuments(variant.GaranLabelFileOid, variant.GaranTermsFileOid, variant.GaranTermsUrl))
                return 0;
            return 1;
        }

        /// <summary>
        /// True when at least one argument is non-blank; callers pass three or four values, and an
        /// all-blank or empty list gives false.
        /// </summary>
        static bool HasDocuments(params string?[] values)
        {
            return values.Any(value => !string.IsNullOrWhiteSpace(value));
        }

        /// <summary>
        /// Maps a tenant language to the primary subtag used for an official notice template.
        /// Example: " de-AT " normalizes to "de-at", splits to "de", which is in the set and is
        /// returned. "zh" normalizes but is not in the set, so it throws. Blank input throws here
        /// before NormalizeLanguage could substitute "de".
        /// </summary>
        public static string ResolveOfficialNoticeLanguage(string? tenantLanguage)
        {
            if (string.IsNullOrWhiteSpace(tenantLanguage))
                throw new InvalidOperationException("Bitte geben Sie eine Mandantensprache ein.");

            var normalized = NormalizeLanguage(tenantLanguage);
            var primary = normalized.Split('-')[0];
            if (!OfficialNoticeLanguages.Contains(primary))
                throw new InvalidOperationException(
                    "Für die Mandantensprache „" + normalized + "“ ist keine amtliche Gewährleistungsvorlage hinterlegt. Bitte wählen Sie eine eigene Datei.");

            return primary;
        }

        /// <summary>
        /// Returns an empty string for blank input instead of throwing, so callers can pass
        /// optional fields. Any detected object type other than File or Unknown is rejected. When
        /// detection gives no id, the trimmed raw input is used to build the file object ID.
        /// </summary>
        public static string NormalizeFileOid(string? value)
        {
            if (string.IsNullOrWhiteSpace(value)) return string.Empty;

            var type = WebHelper.DetectObjectType(value, out var id);
            if (type != ObjectType.Unknown && type != ObjectType.File)
                throw new InvalidOperationException("Bitte wählen Sie eine Datei aus der Dateiverwaltung aus.");
            return WebHelper.BuildObjectIDString(id ?? value.Trim(), ObjectType.File);
        }

        /// <summary>
        /// Only 0 and 1 are accepted display modes.
        /// </summary>
        public static void ValidateDisplayMode(int mode)
        {
            if (mode < 0 || mode > 1)
                throw new InvalidOperationException("Bitte wählen Sie eine gültige Darstellung des Gewährleistungshinweises aus.");
        }

        /// <summary>
        /// Accepts 0 to 2; it is used both for tenant placement overrides and for an article's
        /// LegalGuaranteeNoticeMode.
        /// </summary>
        public static void ValidateMode(int mode)
        {
            if (mode < 0 || mode > 2)
                throw new InvalidOperationException("Bitte wählen Sie eine gültige Einstellung für die Gewährleistungsunterlagen aus.");
        }

        /// <summary>
        /// Accepts 0 to 3, but value 1 only when the caller says it is validating a variant, so
        /// articles cannot store it.
        /// </summary>
        public static void ValidateLocalizedMode(int mode, bool variant)
        {
            if (mode < 0 ||
                mode > 3 ||
                (!variant && mode == 1))
                throw new InvalidOperationException("Bitte wählen Sie eine gültige mandantenbezogene GARAN-Einstellung aus.");
        }

        /// <summary>
        /// Blank input falls back to "de"; otherwise the code is trimmed and lower-cased. The
        /// result must be at most 16 characters and equal, ignoring case, the Name of some culture
        /// known to the runtime. Example: "EN-gb" becomes "en-gb" and passes, while "xx" throws.
        /// Each call enumerates the full culture list.
        /// </summary>
        public static string NormalizeLanguage(string? language)
        {
            var value = string.IsNullOrWhiteSpace(language) ? "de" : language.Trim().ToLowerInvariant();
            if (value.Length > 16 || !System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.AllCultures)
                .Any(c => c.Name.Equals(value, StringComparison.OrdinalIgnoreCase)))
                throw new InvalidOperationException("Bitte geben Sie einen gültigen Sprachcode der Unterlagen ein, zum Beispiel de oder en.");
            return value;
        }

        /// <summary>
        /// Validates a complete label/terms/URL set. When not required, a set with all three blank
        /// is accepted as "none". Once anything is filled in, or required is true, both label and
        /// terms must be present, so a URL alone is rejected. The normalizers are called only for
        /// their exceptions; their results are discarded.
        /// </summary>
        public static void ValidateSet(
            string? label,
            string? terms,
            string? url,
            string? language,
            bool required = false)
        {
            if (!required && string.IsNullOrWhiteSpace(label) && string.IsNullOrWhiteSpace(terms) &&
                string.IsNullOrWhiteSpace(url)) return;
            if (string.IsNullOrWhiteSpace(label))
                throw new InvalidOperationException("Bitte wählen Sie das fertige GARAN-Label aus.");
            if (string.IsNullOrWhiteSpace(terms))
                throw new InvalidOperationException("Bitte wählen Sie die vollständige Garantieerklärung als PDF-Datei aus. Ein Link allein reicht für den E-Mail-Versand nicht aus.");

            NormalizeFileOid(label);
            NormalizeFileOid(terms);
            NormalizeLanguage(language);
            if (!string.IsNullOrWhiteSpace(url))
            {
                var parsed = Uri.TryCreate(url.Trim(), UriKind.Absolute, out var uri);
                if (!parsed || (uri!.Scheme != Uri.UriSchemeHttps && uri.Scheme != Uri.UriSchemeHttp) ||
                    !string.IsNullOrEmpty(uri.UserInfo))
                    throw new InvalidOperationException("Der zusätzliche Link zur Garantieerklärung muss eine vollständige https://- oder http://-Adresse sein.");
            }
        }

        /// <summary>
        /// Lenient counterpart of ValidateSet for drafts: nothing is required, and each field is
        /// checked only if it is filled. The language is never defaulted here because blank values
        /// are skipped.
        /// </summary>
        public static void ValidateDraftSet(string? label, string? terms, string? url, string? language)
        {
            if (!string.IsNullOrWhiteSpace(label)) NormalizeFileOid(label);
            if (!string.IsNullOrWhiteSpace(terms)) NormalizeFileOid(terms);
            if (!string.IsNullOrWhiteSpace(language)) NormalizeLanguage(language);
            if (!string.IsNullOrWhiteSpace(url))
            {
                var parsed = Uri.TryCreate(url.Trim(), UriKind.Absolute, out var uri);
                if (!parsed || (uri!.Scheme != Uri.UriSchemeHttps && uri.Scheme != Uri.UriSchemeHttp) ||
                    !string.IsNullOrEmpty(uri.UserInfo))
                    throw new InvalidOperationException("Der zusätzliche Link zur Garantieerklärung muss eine vollständige https://- oder http://-Adresse sein.");
            }
        }

        /// <summary>
        /// Lazy iterator, so each controller is created only when enumeration reaches it, and
        /// stopping early skips later sources. Values are yielded exactly as stored, without
        /// NormalizeFileOid, and the same OID can appear more than once.
        /// </summary>
        public static IEnumerable<string> GetReferencedFileOids(ShopContext context)
        {
            var settings = new ShopSettingsController(context).GetSettings().CoreModel;
            if (!string.IsNullOrWhiteSpace(settings?.LegalGuaranteeNoticeFileOid))
                yield return settings.LegalGuaranteeNoticeFileOid;

            foreach (var entity in new ShopLegalEntityController(context).GetAll())
                if (!string.IsNullOrWhiteSpace(entity.LegalGuaranteeNoticeFileOid))
                    yield return entity.LegalGuaranteeNoticeFileOid;

            foreach (var article in new ShopArticleController(context).GetAll())
            {
                if (!string.IsNullOrWhiteSpace(article.GaranLabelFileOid)) yield return article.GaranLabelFileOid;
                if (!string.IsNullOrWhiteSpace(article.GaranTermsFileOid)) yield return article.GaranTermsFileOid;
                foreach (var language in article.Languages ?? new List<ShopArticleLanguageModel>())
                {
                    if (!string.IsNullOrWhiteSpace(language.LocalizedGaranLabelFileOid)) yield return language.LocalizedGaranLabelFileOid;
                    if (!string.IsNullOrWhiteSpace(language.LocalizedGaranTermsFileOid)) yield return language.LocalizedGaranTermsFileOid;
                }
            }

            foreach (var variant in new ShopArticleVariantController(context).GetAll())
            {
                if (!string.IsNullOrWhiteSpace(variant.GaranLabelFileOid)) yield return variant.GaranLabelFileOid;
                if (!string.IsNullOrWhiteSpace(variant.GaranTermsFileOid)) yield return variant.GaranTermsFileOid;
                foreach (var language in variant.Languages ?? new List<ShopArticleVariantLanguageModel>())
                {
                    if (!string.IsNullOrWhiteSpace(language.LocalizedGaranLabelFileOid)) yield return language.LocalizedGaranLabelFileOid;
                    if (!string.IsNullOrWhiteSpace(language.LocalizedGaranTermsFileOid)) yield return language.LocalizedGaranTermsFileOid;
                }
            }
        }

        public static void ValidateForPublishing(ShopContext context)
        {
            // With no core settings there is nothing to publish against, so validation is skipped
            // entirely.
            if (new ShopSettingsController(context).GetSettings().CoreModel == null) return;
            var entities = new ShopLegalEntityController(context).GetAll().ToList();
            using (var sqliteConnection = new ShopLocalStorageController(context).GetDbConnection())
            {
                // Runs EnsureLocalizedDefaults on the local SQLite connection before any article
                // is loaded below. The tenant list was read before this call, and the connection
                // is disposed right after it.
                ShopGuaranteeSchema.EnsureLocalizedDefaults(sqliteConnection.Conn);
            }
            // Codes are trimmed and grouped case-insensitively, so "de" and " DE " collide and
            // throw, as does any tenant whose code is null. This check also justifies the
            // null-forgiving LanguageCode reads that follow.
            if (entities.GroupBy(t => t.LanguageCode?.Trim(), StringComparer.OrdinalIgnoreCase)
                .Any(g => g.Key == null || g.Count() > 1))
                throw new InvalidOperationException("Jeder Shop-Mandant benötigt einen eindeutigen Sprachcode.");

            // Only tenants whose override is explicitly true are checked; false or null skips the
            // tenant and all of its articles.
            foreach (var tenant in entities.Where(t => t.GuaranteeLabelsEnabledOverride == true))
            {
                var tenantLanguage = tenant.LanguageCode!;
                // Null overrides are checked as 0, which both validators accept.
                ValidateMode(tenant.LegalGuaranteeNoticePlacementOverride ?? 0);
                ValidateDisplayMode(tenant.LegalGuaranteeNoticeDisplayModeOverride ?? 0);
                // Source 1 is a tenant's own notice file. It needs a file, a valid language (the
                // tenant language when blank), an alternative text and a readable PNG or JPEG.
                // Source 0 needs only an official template language, and any other source value is
                // rejected.
                if (tenant.LegalGuaranteeNoticeSource == 1)
                {
                    if (string.IsNullOrWhiteSpace(tenant.LegalGuaranteeNoticeFileOid))
                        throw new InvalidOperationException($"Mandant „{tenant.Name}“ ({tenantLanguage}): Bitte wählen Sie einen eigenen Gewährleistungshinweis aus.");
                    NormalizeLanguage(string.IsNullOrWhiteSpace(tenant.LegalGuaranteeNoticeLanguageCode)
                        ? tenantLanguage : tenant.LegalGuaranteeNoticeLanguageCode);
                    if (string.IsNullOrWhiteSpace(tenant.LegalGuaranteeNoticeAlternativeText))
                        throw new InvalidOperationException($"Mandant „{tenant.Name}“ ({tenantLanguage}): Bitte geben Sie eine Textalternative für den eigenen Gewährleistungshinweis ein.");
                    ValidateFile(context, tenant.LegalGuaranteeNoticeFileOid, false, "Gewährleistungshinweis");
                }
                else if (tenant.LegalGuaranteeNoticeSource == 0)
                    ResolveOfficialNoticeLanguage(tenantLanguage);
                else
                    throw new InvalidOperationException($"Mandant „{tenant.Name}“ ({tenantLanguage}): Ungültige Quelle des Gewährleistungshinweises.");

                var articleController = new ShopArticleController(context);
                // Articles are reloaded for each enabled tenant, and each active physical-goods
                // article must satisfy that tenant's language row.
                foreach (var article in articleController.GetAll().Where(a => a.IsActive && a.IsPhysicalGoods))
                    ValidateArticleForPublishing(context, tenant, article);
            }
        }

        /// <summary>
        /// Everything inside the try is reported with tenant and article context. currentVariant is
        /// set before each variant is checked, so a failure inside the loop also names that
        /// variant. A failure before the loop leaves it null.
        /// </summary>
        internal static void ValidateArticleForPublishing(ShopContext context, ShopLegalEntityModel tenant,
            ShopArticleModel article)
        {
            var tenantLanguage = tenant.LanguageCode!;
            ShopArticleVariantModel? currentVariant = null;
            try
            {
            ValidateMode(article.LegalGuaranteeNoticeMode);
            // The tenant's row is found by a case-insensitive match on LanguageCode. A missing row
            // is treated the same as mode 0, an open selection, and blocks publishing.
            var language = article.Languages?.FirstOrDefault(l =>
                string.Equals(l.LanguageCode, tenantLanguage, StringComparison.OrdinalIgnoreCase));
            if (language == null || language.LocalizedGaranMode == 0)
                throw new InvalidOperationException("Die GARAN-Auswahl ist für diesen Mandanten noch offen. Öffnen Sie den Artikel unter „Shop“ → „Artikel“, wechseln Sie zu „Gewährleistung“ und wählen Sie den genannten Mandanten. Wählen Sie „Kein GARAN-Label“, wenn Sie keines anbieten, oder „Eigene Unterlagen“ und hinterlegen Sie die passenden Dateien. Der allgemeine Gewährleistungshinweis bleibt bei „Kein GARAN-Label“ erhalten.");
            ValidateLocalizedMode(language.LocalizedGaranMode, false);
            // Only mode 2 requires a full document set; modes 3 and, on variants, 1 pass without
            // further checks.
            if (language.LocalizedGaranMode == 2)
                ValidateLocalizedSet(context, language.LocalizedGaranLabelFileOid, language.LocalizedGaranTermsFileOid,
                    language.LocalizedGaranTermsUrl, language.LocalizedGaranLanguageCode,
                    language.LocalizedGaranAlternativeText, tenantLanguage);
            foreach (var variant in article.Variants ?? new List<ShopArticleVariantModel>())
            {
                currentVariant = variant;
                var variantLanguage = variant.Languages?.FirstOrDefault(l =>
                    string.Equals(l.LanguageCode, tenantLanguage, StringComparison.OrdinalIgnoreCase));
                if (variantLanguage == null || variantLanguage.LocalizedGaranMode == 0)
                    throw new InvalidOperationException("Die GARAN-Auswahl ist für diesen Mandanten noch offen. Öffnen Sie die Variante im Artikelreiter „Varianten“, wechseln Sie zu „Gewährleistung“ und wählen Sie den genannten Mandanten. Wählen Sie „Vom Artikel übernehmen“, „Eigene Unterlagen“ oder „Kein GARAN-Label“. Der allgemeine Gewährleistungshinweis bleibt bei „Kein GARAN-Label“ erhalten.");
                ValidateLocalizedMode(variantLanguage.LocalizedGaranMode, true);
                if (variantLanguage.LocalizedGaranMode == 2)
                    ValidateLocalizedSet(context, variantLanguage.LocalizedGaranLabelFileOid,
                        variantLanguage.LocalizedGaranTermsFileOid, variantLanguage.LocalizedGaranTermsUrl,
                        variantLanguage.LocalizedGaranLanguageCode, variantLanguage.LocalizedGaranAlternativeText, tenantLanguage);
            }
            }
            catch (Exception ex)
            {
                // Every exception type is rewrapped, including file and I/O errors from
                // ValidateFile, so callers see one exception type carrying the original as inner
                // exception.
                throw new ShopGuaranteeValidationException(tenant.Name, tenantLanguage, article.Number,
                    currentVariant?.Number, ex);
            }
        }

        /// <summary>
        /// A blank document language falls back to the tenant language before ValidateSet runs with
        /// required set to true. The alternative text is then checked, and only after that are the
        /// files read from disk. A cheap missing-field error therefore wins over a slower file
        /// check.
        /// </summary>
        public static void ValidateLocalizedSet(ShopContext context, string? label, string? terms,
            string? url, string? documentLanguage, string? alternativeText, string tenantLanguage)
        {
            ValidateSet(label, terms, url, string.IsNullOrWhiteSpace(documentLanguage) ? tenantLanguage : documentLanguage, true);
            if (string.IsNullOrWhiteSpace(alternativeText))
                throw new InvalidOperationException("Der Inhalt der Grafik als Text fehlt. Öffnen Sie unter „Shop“ → „Artikel“ den genannten Artikel bzw. seine Variante. Ergänzen Sie unter „Gewährleistung“ beim genannten Mandanten den „Inhalt der Grafik als Text“. Der Entwurf bleibt gespeichert; Vorschau und Veröffentlichung sind erst mit vollständigen Unterlagen möglich.");
            ValidateFiles(context, label, terms);
        }

        /// <summary>
        /// The label is checked as an image and the terms as a PDF; blank values are skipped here.
        /// </summary>
        public static void ValidateFiles(ShopContext context, string? label, string? terms)
        {
            if (!string.IsNullOrWhiteSpace(label))
                ValidateFile(context, label, false, "GARAN-Label");
            if (!string.IsNullOrWhiteSpace(terms))
                ValidateFile(context, terms, true, "Garantieerklärung");
        }

        public static void ValidateFile(ShopContext context, string? oid, bool pdf, string caption)
        {
            // The OID is normalized before the asset lookup. This lookup and the missing-file
            // check sit outside the try, so their messages are not prefixed with a file name.
            var file = context.Project.AssetManager.GetFileAssetByObjectIDLazy(NormalizeFileOid(oid))?.SourceFilePath;
            if (file == null || !file.Exists)
                throw new InvalidOperationException(caption + ": Die hinterlegte Datei fehlt. Bitte wählen Sie die Datei erneut aus.");

            try
            {
                using var stream = file.OpenRead();
                // An empty file or one over MaxFileBytes is rejected. Example: 10,485,761 bytes
                // fails and 10,485,760 passes.
                if (stream.Length <= 0 || stream.Length > MaxFileBytes)
                    throw new InvalidOperationException(
                        "Jede Datei darf höchstens ca. 10,5 MB groß sein. Pro Bestellung sind insgesamt ca. 15,7 MB für die Gewährleistungsunterlagen möglich.");

                // Up to eight leading bytes are read, and the stream is not necessarily full.
                var header = new byte[8];
                var read = stream.Read(header, 0, header.Length);
                var extension = file.Extension.ToLowerInvariant();
                // The file's extension and its leading bytes must agree. A PDF needs ".pdf" and
                // the five ASCII characters "%PDF-". An image needs ".png" with all eight bytes
                // equal to the fixed header, or ".jpg"/".jpeg" with the first three bytes
                // matching. The "? :" binds looser than "||", so both image alternatives form the
                // false branch.
                var valid = pdf
                    ? extension == ".pdf" && read >= 5 && Encoding.ASCII.GetString(header, 0, 5) == "%PDF-"
                    : extension == ".png" && read == 8 && header.SequenceEqual(
                        new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }) ||
                      ((extension == ".jpg" || extension == ".jpeg") && read >= 3 && header[0] == 255 && header[1] == 216 &&
                       header[2] == 255);
                if (!valid)
                    throw new InvalidOperationException(pdf
                        ? "Bitte verwenden Sie eine PDF-Datei."
                        : "Bitte verwenden Sie das unveränderte Label als PNG- oder JPEG-Bilddatei.");

                if (!pdf)
                {
                    // The header read advanced the stream, so it is rewound before the whole image
                    // is decoded with image-data validation enabled.
                    stream.Position = 0;
                    using var image = System.Drawing.Image.FromStream(stream, false, true);
                    if (image.Width <= 0 || image.Height <= 0) throw new InvalidOperationException("Die Bilddatei kann nicht gelesen werden.");
                }
            }
            catch (Exception ex)
            {
                // Wraps every failure from inside the try, including the size and format messages
                // thrown above. The caption and file name are prefixed to the inner message, for
                // example "GARAN-Label „x.png“ kann nicht verwendet werden: …".
                throw new InvalidOperationException(
                    $"{caption} „{file.Name}“ kann nicht verwendet werden: {ex.Message}", ex);
            }
        }
    }

    /// <summary>
    /// Carries tenant, language, article and optional variant in one message, with the original
    /// error kept as inner exception.
    /// </summary>
    public sealed class ShopGuaranteeValidationException : InvalidOperationException
    {
        /// <summary>
        /// Example: a tenant "A", language "de", article "1001" and variant "1001-2" give "Mandant
        /// „A“ (de), Artikel „1001“, Variante „1001-2“: " followed by the inner message. Without a
        /// variant, that segment is omitted.
        /// </summary>
        public ShopGuaranteeValidationException(string tenantName, string languageCode, string articleNumber,
            string? variantNumber, Exception innerException) : base(
            $"Mandant „{tenantName}“ ({languageCode}), Artikel „{articleNumber}“" +
            (variantNumber == null ? string.Empty : $", Variante „{variantNumber}“") + ": " + innerException.Message, innerException)
        {
        }
    }
}
