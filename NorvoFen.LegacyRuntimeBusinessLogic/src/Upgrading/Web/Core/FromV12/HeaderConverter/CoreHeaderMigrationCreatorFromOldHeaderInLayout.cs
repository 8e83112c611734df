/*
 * Builds a sliding-header article for a page from the layout's stock header image, optionally with
 * a title and description from the text attributes the caller passes in. When the page has no new
 * header, WebProjectCreationController creates one from the layout and a callback writes the text.
 * When a header exists, the current stock image and text are written into it, unless
 * equalsInfoInLayout finds them unchanged against the latest earlier record. Both paths store the
 * article, notify the inheritance propagation manager, and return a ProcessedHeaderInfo with a
 * clone of the values and the stock image info.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12.HeaderConverter
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using AppHost;
    using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts;
    using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Stocks;
    using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Tools;
    using Webbing.Base;
    using Webbing.PageItems;
    using Webbing.PageItems.Articles;
    using Webbing.PageItems.Common;
    using Webbing.PageItems.Inheritance.Helper;
    using Webbing.Pages;
    using Webbing.Projects;
    using Webbing.Projects.Create;
    using Webbing.Styles;
    using Ralvenor.VoyagerLibrary.Common;
    using Ralvenor.VoyagerLibrary.Common.Collections;
    using NorvoFen.CommonInterfaces;

    internal sealed class CoreHeaderMigrationCreatorFromOldHeaderInLayout
    {
        private readonly IRuntimeBusinessLogicHost _host;
        private readonly WebProject _project;

        /// <summary>
        /// Initializes a new instance of the <see cref="CoreHeaderMigrationCreatorFromOldHeaderInLayout"/> class.
        /// </summary>
        public CoreHeaderMigrationCreatorFromOldHeaderInLayout(IRuntimeBusinessLogicHost host, WebProject project)
        {
            _host = host;
            _project = project;
        }

        /// <summary>
        /// Creates the new header from old header in layout on page.
        /// </summary>
        /// <returns>Return a processed header info or null.</returns>
        public ProcessedHeaderInfo CreateNewHeaderFromOldHeaderInLayoutOnPage(WebPage page, IEnumerable<ProcessedHeaderInfo> processedHeaderInfos, HeaderOnPageLocator.AttributeInfo textAttributeInfo)
        {
            // A null result sends the page down the create path; otherwise the existing header is
            // checked and possibly updated.
            var existingHeader = HeaderHelper.GetNewHeaderArticleOnPage(page);
            if (existingHeader == null)
            {
                Action<WebArticle> altInitArticleAction = null;

                // The callback writes text only when the article and textAttributeInfo are both
                // given and at least one of Text or Title has non-whitespace content; otherwise
                // the style defaults stay.
                altInitArticleAction = a =>
                {
                    // note the alt init article action is called BEFORE the image stock is set
                    // so it is save to set title/description here

                    if (a != null && textAttributeInfo != null
                        && (string.IsNullOrWhiteSpace(textAttributeInfo.Text) == false || string.IsNullOrWhiteSpace(textAttributeInfo.Title) == false))
                    {
                        // prevent overwriting new article style defaults with ones that couldn't be found

                        textAttributeInfo.Text = textAttributeInfo.Text ?? string.Empty;
                        textAttributeInfo.Title = textAttributeInfo.Title ?? string.Empty;

                        // Null values were replaced with empty strings on the caller's object just
                        // above, so these comparisons never see null. Title and description are
                        // each written to slot 1 unless they equal their fixed literal.
                        if (textAttributeInfo.Title != "Inhalte bearbeiten")
                        {
                            a.Values[string.Format("header-title-{0}", 1)] = textAttributeInfo.Title;
                        }

                        if (textAttributeInfo.Text != "Bewegen Sie die Maus über den Inhalt, den Sie ändern wollen und klicken dann auf den Button \"Bearbeiten\".")
                        {
                            a.Values[string.Format("header-description-{0}", 1)] = textAttributeInfo.Text;
                        }
                    }
                };

                // Item1 is the created article and Item2 the stock image info recorded as
                // OldHeaderLayoutInfo. A null tuple or a null article makes the method return
                // null.
                var extractedStockImageResults = WebProjectCreationController.CreateDefaultHeaderArticleFromLayoutOnPage(_host, page, true, altInitArticleAction);
                var extractedStockImageResult = extractedStockImageResults == null ? null : extractedStockImageResults.Item1;

                // take only if no header exists
                if (extractedStockImageResult != null)
                {
                    // Even on this create path, the article is set to inherit, stored, and then
                    // announced as AfterStoreExisting.
                    extractedStockImageResult.Inherit();
                    extractedStockImageResult.Store();
                    _project.InheritancePropagationManager.NotifyPageItemChanged(
                        extractedStockImageResult,
                        InheritancePageItemNotifyMode.AfterStoreExisting);

                    if (extractedStockImageResult != null)
                    {
                        return new ProcessedHeaderInfo()
                        {
                            OldHeaderLocation = HeaderLocation.Layout,
                            Page = page,
                            CreatedPageItemID = extractedStockImageResult.ID,
                            CreatedPageItemValues = (StringObjectDictionary)extractedStockImageResult.Values.Clone(),
                            OldHeaderLayoutInfo = extractedStockImageResults.Item2,
                        };
                    }
                }

                return null;
            }
            else
            {
                // !! here isn't an processed header/article check !!
                // thuis we have to check, if image and text are changed, but since the image
                // stock path is static there is no differrence for a same article, so only check title and text.

                // check if image and title and text is same
                if (equalsInfoInLayout(existingHeader, processedHeaderInfos, textAttributeInfo))
                {
                    return null;
                }

                // The cast throws if the existing header is not a WebArticle.
                var existingHeaderArticle = (WebArticle)existingHeader;

                // Here we have an existing header and want to correct data that may
                // have been changed for that header after the processed cache file has been written, or
                // after a force flag was provided.
                //
                // Using a flag/attribute as migration information doesnt work, since the
                // processed cache file is the only reliable information.

                var stockImage = HeaderImageFromLayoutLocator.GetStockImage(_host, _project);
                // Without a stock image the existing header is left untouched and no record is
                // produced.
                if (stockImage == null)
                {
                    return null;
                }

                // update image and text
                WebProjectCreationController.FillArticle(existingHeaderArticle, stockImage);

                existingHeaderArticle.Unghost();

                // The text is applied after FillArticle, so caller-supplied title and text decide
                // slot 1 except where they equal the fixed literals. Without any usable text,
                // whatever is already in those slots stays. This also replaces null Text or Title
                // on the caller's object with empty strings.
                if (textAttributeInfo != null
                    && (string.IsNullOrWhiteSpace(textAttributeInfo.Text) == false || string.IsNullOrWhiteSpace(textAttributeInfo.Title) == false))
                {
                    // prevent overwriting new article style defaults with ones that couldn't be found

                    textAttributeInfo.Text = textAttributeInfo.Text ?? string.Empty;
                    textAttributeInfo.Title = textAttributeInfo.Title ?? string.Empty;

                    if (textAttributeInfo.Title != "Inhalte bearbeiten")
                    {
                        existingHeaderArticle.Values[string.Format("header-title-{0}", 1)] = textAttributeInfo.Title;
                    }

                    if (textAttributeInfo.Text != "Bewegen Sie die Maus über den Inhalt, den Sie ändern wollen und klicken dann auf den Button \"Bearbeiten\".")
                    {
                        existingHeaderArticle.Values[string.Format("header-description-{0}", 1)] = textAttributeInfo.Text;
                    }
                }

                // Store comes before the notification, which always uses AfterStoreExisting for
                // this already existing article.
                existingHeaderArticle.Store();
                _project.InheritancePropagationManager.NotifyPageItemChanged(
                    existingHeaderArticle,
                    InheritancePageItemNotifyMode.AfterStoreExisting);

                var oldCreatedPageItemValues = (StringObjectDictionary)existingHeaderArticle.Values.Clone();

                // The stock image is recorded so that a later run can compare its file path with
                // the current one.
                return new ProcessedHeaderInfo()
                {
                    OldHeaderLocation = HeaderLocation.Layout,
                    Page = page,
                    CreatedPageItemID = existingHeaderArticle.ID,
                    CreatedPageItemValues = oldCreatedPageItemValues,
                    OldHeaderLayoutInfo = stockImage,
                };
            }
        }

        /// <summary>
        /// Equalses the info in layout.
        /// </summary>
        /// <returns>Returns true when equal.</returns>
        private bool equalsInfoInLayout(WebPageItem existingHeader, IEnumerable<ProcessedHeaderInfo> processedHeaderInfos, HeaderOnPageLocator.AttributeInfo textAttributeInfo)
        {
            var processedHeaderInfo = processedHeaderInfos
                .LastOrDefault(i => HeaderHelper.IsSameArticleOrInheritingFrom(i.CreatedPageItemID, existingHeader) && i.OldHeaderLocation == HeaderLocation.Layout);

            if (processedHeaderInfo != null)
            {
                var newHeaderStyle = _project.StyleManager.GetArticleStyleByMetaInfo(PageItemMetaInfo.SlidingPageHeader, WebStyleLookupKind.Bubble);
                if (newHeaderStyle != null)
                {
                    var layout = _project.SettingsLayout.Layout;
                    var helperLayout = new LayoutItemReadWriterHelperController(_host, _project, layout);
                    var headerArticleUniqueID = ConvertHelper.ToString(helperLayout.GetItemFromTemplateOrLayout(newHeaderStyle.GetDefault("_areaLookupUniqueID"))) ?? "Header";

                    if (!string.IsNullOrEmpty(headerArticleUniqueID))
                    {
                        var stockImage = HeaderImageFromLayoutLocator.GetStockImage(_host, _project);

                        if (stockImage != null)
                        {
                            var imageChanged = !string.Equals(
                                processedHeaderInfo.OldHeaderLayoutInfo.FilePath.FullName,
                                stockImage.FilePath.FullName,
                                System.StringComparison.InvariantCultureIgnoreCase);

                            // Title and description are compared only when the image is unchanged
                            // and text info was supplied.
                            if (imageChanged == false && textAttributeInfo != null)
                            {
                                // A stored title that is not a string counts as empty.
                                var titleBefore = (processedHeaderInfo.CreatedPageItemValues[string.Format("header-title-{0}", 1)] as string) ?? string.Empty;
                                var attributeTextWritten = string.IsNullOrWhiteSpace(textAttributeInfo.Text) == false || string.IsNullOrWhiteSpace(textAttributeInfo.Title) == false;
                                // The expected title is the attribute title when some text was
                                // supplied and the title differs from the ignore constant;
                                // otherwise it is the stored one. For example, stored "Old" with
                                // attribute Title "New" gives "New", textChanged is true and the
                                // method returns false. When both attribute fields are blank, the
                                // expected values equal the stored ones, so no change is seen.
                                var titleAfter = (attributeTextWritten && textAttributeInfo.Title != HeaderDimensions.OldAttributeHeaderTitleIgnoreText) ? (textAttributeInfo.Title ?? string.Empty) : titleBefore;

                                var textBefore = (processedHeaderInfo.CreatedPageItemValues[string.Format("header-description-{0}", 1)] as string) ?? string.Empty;
                                var textAfter = (attributeTextWritten && textAttributeInfo.Text != HeaderDimensions.OldAttributeHeaderTextIgnoreText) ? (textAttributeInfo.Text ?? string.Empty) : textBefore;

                                var textChanged =
                                    !string.Equals(titleBefore, titleAfter, System.StringComparison.InvariantCultureIgnoreCase) ||
                                    !string.Equals(textBefore, textAfter, System.StringComparison.InvariantCultureIgnoreCase);

                                // imageChanged is always false in this branch, so the result is
                                // true exactly when neither title nor description differs.
                                return imageChanged == textChanged;
                            }
                            else
                            {
                                // Here either the image path changed, giving false, or no text
                                // info was supplied, giving true for an unchanged image.
                                return !imageChanged;
                            }
                        }
                    }
                }
            }

            return false;
        }
    }
}
