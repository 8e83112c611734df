/*
 * Migrates a header image defined as a layout stock image into a sliding-page-header article,
 * optionally adding a title and text from an AttributeInfo supplied by the caller. When the page
 * has no new header, creation is delegated to CreateDefaultHeaderArticleFromLayoutOnPage with a
 * callback that writes the title and description into the new article. The result is then marked
 * with Inherit, stored and announced to inheritance propagation. When a header exists,
 * equalsInfoInLayout compares the current stock image and text with the last matching Layout
 * record, and only a difference leads to refilling the header from the stock image. The caller's
 * AttributeInfo is changed in place: a null Text or Title is replaced by an empty string.
 */
namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12.HeaderConverter {
	using WebProject = NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject;
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;

    using NorvoFen.RuntimeBusinessLogic.AppHost;
    using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Stocks;
    using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Tools;
    using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
    using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
    using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles;
    using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
    using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
    using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
    using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Create;
    using NorvoFen.RuntimeBusinessLogic.Webbing.Styles;

    using Ralvenor.VoyagerLibrary.Common;
    using Ralvenor.VoyagerLibrary.Common.Collections;

    #endregion Using Directives

    /// <summary>
    /// Keeps only the host and project given to the constructor; each call looks up the stock image
    /// again.
    /// </summary>
    internal sealed class CoreHeaderMigrationCreatorFromOldHeaderInLayout {
        #region Constructors (1) 

        public CoreHeaderMigrationCreatorFromOldHeaderInLayout(IRuntimeBusinessLogicHost host, WebProject project) {
            _host = host;
            _project = project;
        }

        #endregion Constructors 

        #region Methods (2) 

        // Public Methods (1) 

        public ProcessedHeaderInfo CreateNewHeaderFromOldHeaderInLayoutOnPage(WebPage page, IEnumerable<ProcessedHeaderInfo> processedHeaderInfos, HeaderOnPageLocator.AttributeInfo textAttributeInfo) {
            WebPageItem newHeader = HeaderHelper.GetNewHeaderArticleOnPage(page);
            if (newHeader == null) {
                // The callback writes text only when at least one of Text and Title is not blank.
                // Each of the two fixed default texts is skipped, so that key keeps whatever the
                // creation step put there.
                Action<WebArticle> callBack = a => {
                    if (a != null && textAttributeInfo != null) {
                        if (!string.IsNullOrWhiteSpace(textAttributeInfo.Text) || !string.IsNullOrWhiteSpace(textAttributeInfo.Title)) {
                            // This writes back into the caller's AttributeInfo, so the caller sees
                            // empty strings where it had null.
                            textAttributeInfo.Text = textAttributeInfo.Text ?? string.Empty;
                            textAttributeInfo.Title = textAttributeInfo.Title ?? string.Empty;
                            if (textAttributeInfo.Title != @"Inhalte bearbeiten") {
                                a.Values[String.Format("header-title-{0}", 1)] =
                                    textAttributeInfo.Title;
                            }
                            if (textAttributeInfo.Text != "Bewegen Sie die Maus über den Inhalt, den Sie ändern wollen und klicken dann auf den Button \"Bearbeiten\".") {
                                a.Values[String.Format("header-description-{0}", 1)] =
                                    textAttributeInfo.Text;
                            }
                        }
                    }
                };
                // Item1 is the created article and Item2 the stock image it came from. A null
                // result, or a null article, makes the method return null.
                MyTuple<WebArticle, LayoutStockImage> result = WebProjectCreationController.CreateDefaultHeaderArticleFromLayoutOnPage(
                    _host, page, allowHighlightingOnLinks: true, onDidCreateNewHeaderArticle: callBack);
                WebArticle createdNewHeader = (result == null) ? null : result.Item1;
                if (createdNewHeader != null) {
                    // The new article is notified as AfterStoreExisting, because the creation call
                    // has already produced it before it is stored here.
                    createdNewHeader.Inherit();
                    createdNewHeader.Store();
                    _project.InheritancePropagationManager.NotifyPageItemChanged(createdNewHeader,
                        Webbing.PageItems.Inheritance.Helper.InheritancePageItemNotifyMode.AfterStoreExisting);
                }
                // result is non-null whenever createdNewHeader is, so reading Item2 here is
                // reached only with a valid result.
                return createdNewHeader == null ? null : new ProcessedHeaderInfo {
                    OldHeaderLocation = HeaderLocation.Layout,
                    Page = page,
                    CreatedPageItemID = createdNewHeader.ID,
                    CreatedPageItemValues = (StringObjectDictionary)createdNewHeader.Values.Clone(),
                    OldHeaderLayoutInfo = result.Item2
                };
            }
            else {
                // An unchanged image and text since the last Layout record means no work, and null
                // is returned.
                if (equalsInfoInLayout(newHeader, processedHeaderInfos, textAttributeInfo)) {
                    return null;
                }
                else {
                    WebArticle newHeaderArticle = (WebArticle)newHeader;
                    // Without a stock image in the layout, the existing header is not touched and
                    // null is returned.
                    LayoutStockImage stockImageInLayout = HeaderImageFromLayoutLocator.GetStockImage(_host, _project);
                    if (stockImageInLayout == null) {
                        return null;
                    }
                    // The article is filled from the stock image and unghosted first; the text
                    // below then overwrites entry 1's title and description.
                    WebProjectCreationController.FillArticle(newHeaderArticle, stockImageInLayout);
                    newHeaderArticle.Unghost();
                    // Same text rules as the creation callback, applied directly to the existing
                    // header.
                    if (textAttributeInfo != null) {
                        if (!string.IsNullOrWhiteSpace(textAttributeInfo.Text) || !string.IsNullOrWhiteSpace(textAttributeInfo.Title)) {
                            textAttributeInfo.Text = textAttributeInfo.Text ?? string.Empty;
                            textAttributeInfo.Title = textAttributeInfo.Title ?? string.Empty;
                            if (textAttributeInfo.Title != @"Inhalte bearbeiten") {
                                newHeaderArticle.Values[String.Format("header-title-{0}", 1)] =
                                    textAttributeInfo.Title;
                            }
                            if (textAttributeInfo.Text != "Bewegen Sie die Maus über den Inhalt, den Sie ändern wollen und klicken dann auf den Button \"Bearbeiten\".") {
                                newHeaderArticle.Values[String.Format("header-description-{0}", 1)] =
                                    textAttributeInfo.Text;
                            }
                        }
                    }
                    // Stored before notification, so propagation sees the new values.
                    newHeaderArticle.Store();
                    _project.InheritancePropagationManager.NotifyPageItemChanged(newHeaderArticle,
                        Webbing.PageItems.Inheritance.Helper.InheritancePageItemNotifyMode.AfterStoreExisting);

                    return new ProcessedHeaderInfo {
                        OldHeaderLocation = HeaderLocation.Layout,
                        Page = page,
                        CreatedPageItemID = newHeaderArticle.ID,
                        CreatedPageItemValues = (StringObjectDictionary)newHeaderArticle.Values.Clone(),
                        OldHeaderLayoutInfo = stockImageInLayout
                    };
                }
            }
        }

        // Private Methods (1) 

        private bool equalsInfoInLayout(WebPageItem existingHeader, IEnumerable<ProcessedHeaderInfo> processedHeaderInfos,
                HeaderOnPageLocator.AttributeInfo textAttributeInfo) {

            // The most recent record wins, and it must come from a layout migration of this header
            // or of one it inherits from.
            ProcessedHeaderInfo machingProcessedHeaderInfo = processedHeaderInfos
                .LastOrDefault(i => HeaderHelper.IsSameArticleOrInheritingFrom(i.CreatedPageItemID, existingHeader) && i.OldHeaderLocation == HeaderLocation.Layout);
            if (machingProcessedHeaderInfo != null) {
                // Returns false when no header style exists or the area resolves to empty, even if
                // the image and text would match.
                WebArticleStyle headerArticleStyle = _project.StyleManager.GetArticleStyleByMetaInfo(PageItemMetaInfo.SlidingPageHeader,
                    WebStyleLookupKind.Bubble);
                if (headerArticleStyle != null) {
                    Layout layoutForStylesAndAreas = _project.SettingsLayout.Layout;
                    LayoutItemReadWriterHelperController helpCtrLayout = new LayoutItemReadWriterHelperController(_host, _project, layoutForStylesAndAreas);
                    string headerArea = ConvertHelper.ToString(helpCtrLayout.GetItemFromTemplateOrLayout(
                        headerArticleStyle.GetDefault("_areaLookupUniqueID"))) ?? "Header";
                    if (!string.IsNullOrEmpty(headerArea)) {
                        // The current stock image is looked up again; null means no match.
                        LayoutStockImage stockImageInLayout = HeaderImageFromLayoutLocator.GetStockImage(_host, _project);
                        if (stockImageInLayout != null) {
                            // Images count as equal when their full file paths match ignoring
                            // case.
                            bool isEqualsImage =
                                string.Equals(machingProcessedHeaderInfo.OldHeaderLayoutInfo.FilePath.FullName, stockImageInLayout.FilePath.FullName,
                                    System.StringComparison.InvariantCultureIgnoreCase);
                            // Without textAttributeInfo, the result depends on the image alone.
                            if (isEqualsImage && textAttributeInfo != null) {
                                // A placeholder, or a blank title and text, is not written to the
                                // header, so there the stored value is compared with itself.
                                bool isTextWritten = !string.IsNullOrWhiteSpace(textAttributeInfo.Text) || !string.IsNullOrWhiteSpace(textAttributeInfo.Title);
                                string machingProcessedHeaderInfoTitle = (machingProcessedHeaderInfo.CreatedPageItemValues[String.Format("header-title-{0}", 1)] as string) ?? string.Empty;
                                // For example, a snapshot title "Welcome" and an incoming Title
                                // "welcome" count as equal. If Title equals the ignore constant,
                                // the snapshot title is used as the new value, so the title
                                // comparison passes.
                                string newArticleTitle = isTextWritten && textAttributeInfo.Title != HeaderDimensions.OldAttributeHeaderTitleIgnoreText ? textAttributeInfo.Title ?? string.Empty : machingProcessedHeaderInfoTitle;
                                string machingProcessedHeaderInfoDescription = (machingProcessedHeaderInfo.CreatedPageItemValues[String.Format("header-description-{0}", 1)] as string) ?? string.Empty;
                                string newArticleDescription = isTextWritten && textAttributeInfo.Text != HeaderDimensions.OldAttributeHeaderTextIgnoreText ? textAttributeInfo.Text ?? string.Empty : machingProcessedHeaderInfoDescription;
                                return string.Equals(machingProcessedHeaderInfoTitle, newArticleTitle, System.StringComparison.InvariantCultureIgnoreCase)
                                && string.Equals(machingProcessedHeaderInfoDescription, newArticleDescription, System.StringComparison.InvariantCultureIgnoreCase);
                            }
                            // Reached only when textAttributeInfo is null, or when the images
                            // differ and this returns false.
                            return isEqualsImage;
                        }
                    }
                }
            }
            return false;
        }

        #endregion Methods 

        #region Fields (2) 

        /// <summary>
        /// Set once in the constructor and used for style lookup and inheritance notification.
        /// </summary>
        private readonly IRuntimeBusinessLogicHost _host;
        private readonly WebProject _project;

        #endregion Fields 
    }
    // CoreHeaderMigrationCreatorFromOldHeaderInLayout
}
