/*
 * Migrates an old header stored in the page attributes header_image, header_title and header_text,
 * read with inheritance, into a sliding-page-header article with a single entry. When no new
 * header exists, it creates the article in the header style's area and fills it with style
 * defaults. It then writes header-count 1 and the entry keys, marks the article with Inherit,
 * stores it and notifies the inheritance propagation manager. When a header exists, it returns
 * null if the last matching Attribute record still matches the three attribute values; otherwise
 * it overwrites the entry, calls Unghost, stores and notifies. Both paths return a
 * ProcessedHeaderInfo holding the header's values and the raw attribute values that were read,
 * which later calls use for that comparison.
 */
namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12.HeaderConverter {
	using WebProject = NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject;
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Linq;

    using NorvoFen.CommonInterfaces;
    using NorvoFen.RuntimeBusinessLogic.AppHost;
    using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Tools;
    using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
    using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
    using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
    using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Article;
    using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles;
    using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
    using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
    using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
    using NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Create;
    using NorvoFen.RuntimeBusinessLogic.Webbing.Styles;

    using Ralvenor.VoyagerLibrary.Common;

    #endregion Using Directives

    /// <summary>
    /// Keeps only the host and project given to the constructor; no state carries over between
    /// calls.
    /// </summary>
    internal sealed class CoreHeaderMigrationCreatorFromOldHeaderInAttributes {
        #region Constructors (1) 

        public CoreHeaderMigrationCreatorFromOldHeaderInAttributes(IRuntimeBusinessLogicHost host, WebProject project) {
            _host = host;
            _project = project;
        }

        #endregion Constructors 

        #region Methods (2) 

        // Public Methods (1) 

        public ProcessedHeaderInfo CreateNewHeaderFromOldHeaderInAttributesOnPage(WebPage page, IEnumerable<ProcessedHeaderInfo> processedHeaderInfos) {
            // Whether the page already has a new-style header decides between creating a header
            // and overwriting an existing one.
            WebPageItem newHeader = HeaderHelper.GetNewHeaderArticleOnPage(page);
            if (newHeader == null) {
                // When no header style is found, nothing is created and null is returned.
                WebArticleStyle headerArticleStyle = _project.StyleManager.GetArticleStyleByMetaInfo(PageItemMetaInfo.SlidingPageHeader,
                    WebStyleLookupKind.Bubble);
                if (headerArticleStyle != null) {
                    Layout layoutForStylesAndAreas = _project.SettingsLayout.Layout;
                    LayoutItemReadWriterHelperController helpCtrLayout = new LayoutItemReadWriterHelperController(_host, _project, layoutForStylesAndAreas);
                    // A null area name falls back to "Header", while an empty string stops
                    // creation.
                    string headerArea = ConvertHelper.ToString(helpCtrLayout.GetItemFromTemplateOrLayout(
                        headerArticleStyle.GetDefault("_areaLookupUniqueID"))) ?? "Header";
                    if (!string.IsNullOrEmpty(headerArea)) {
                        WebArticle createdNewHeader = WebProjectCreationController
                            .CreateNewArticle(page, headerArea, headerArticleStyle, allowHighlightingOnLinks: true);
                        WebPageItemManager.FillDefaultValuesFromStyle(createdNewHeader, headerArticleStyle, WebStyleLookupKind.Bubble);

                        // A missing attribute becomes an empty string below, so all three old
                        // values are non-null from here on.
                        WebAttribute headerImageAttribute = page.GetInheritedAttribute("header_image");
                        WebAttribute headerTitleAttribute = page.GetInheritedAttribute("header_title");
                        WebAttribute headerTextAttribute = page.GetInheritedAttribute("header_text");
                        string oldHeaderImage = (headerImageAttribute == null) ? string.Empty : headerImageAttribute.Value;
                        string oldHeaderTitle = (headerTitleAttribute == null) ? string.Empty : headerTitleAttribute.Value;
                        string oldHeaderText = (headerTextAttribute == null) ? string.Empty : headerTextAttribute.Value;

                        // Exactly one entry is written, whatever the attributes hold.
                        createdNewHeader.Values["header-count"] = 1;
                        // The image key is always written, even when the old image value is empty.
                        createdNewHeader.Values[String.Format("header-image-{0}", 1)] =
                            oldHeaderImage.IntelligentBuildObjectIDString(ObjectType.Image);
                        // When the title is exactly this fixed default text, the key is not
                        // written and keeps any value set by FillDefaultValuesFromStyle.
                        if (oldHeaderTitle != "Inhalte bearbeiten") {
                            createdNewHeader.Values[String.Format("header-title-{0}", 1)] =
                                oldHeaderTitle;
                        }
                        // The same rule applies to the description: an exact match of this fixed
                        // default text is not carried over.
                        if (oldHeaderText != "Bewegen Sie die Maus über den Inhalt, den Sie ändern wollen und klicken dann auf den Button \"Bearbeiten\".") {
                            createdNewHeader.Values[String.Format("header-description-{0}", 1)] =
                                oldHeaderText;
                        }
                        // IsEmpty is read before Inherit and Store change the article, and it
                        // selects the notify mode: AfterCreateNewAndStoreNew if the article was
                        // empty, otherwise AfterStoreExisting.
                        bool isCreateOnEmptyValues = createdNewHeader.IsEmpty;
                        createdNewHeader.Inherit();
                        createdNewHeader.Store();
                        // Notification happens only after Store, so propagation sees the saved
                        // values.
                        _project.InheritancePropagationManager.NotifyPageItemChanged(createdNewHeader,
                            isCreateOnEmptyValues
                                ? Webbing.PageItems.Inheritance.Helper.InheritancePageItemNotifyMode.AfterCreateNewAndStoreNew
                                : Webbing.PageItems.Inheritance.Helper.InheritancePageItemNotifyMode.AfterStoreExisting
                            );

                        // The raw attribute strings are recorded, not the converted image ID,
                        // because equalsInfoInAttributes compares against raw values. PageID comes
                        // from the image attribute alone and is 0 when that attribute is missing.
                        return new ProcessedHeaderInfo {
                            OldHeaderLocation = HeaderLocation.Attribute,
                            Page = page,
                            CreatedPageItemID = createdNewHeader.ID,
                            CreatedPageItemValues = (StringObjectDictionary)createdNewHeader.Values.Clone(),
                            OldHeaderAttributeInfo = new HeaderOnPageLocator.AttributeInfo {
                                ImageOid = oldHeaderImage,
                                PageID = (headerImageAttribute == null) ? 0 : headerImageAttribute.PageID,
                                Title = oldHeaderTitle,
                                Text = oldHeaderText
                            }
                        };
                    }
                }
                return null;
            }
            else {
                // If the attributes have not changed since the recorded migration, the header is
                // left alone.
                if (equalsInfoInAttributes(newHeader, processedHeaderInfos)) {
                    return null;
                }
                else {
                    // The cast assumes the existing header is a WebArticle; any other item type
                    // throws here.
                    WebArticle newHeaderArticle = (WebArticle)newHeader;
                    WebAttribute headerImageAttribute = page.GetInheritedAttribute("header_image");
                    WebAttribute headerTitleAttribute = page.GetInheritedAttribute("header_title");
                    WebAttribute headerTextAttribute = page.GetInheritedAttribute("header_text");
                    string oldHeaderImage = (headerImageAttribute == null) ? string.Empty : headerImageAttribute.Value;
                    string oldHeaderTitle = (headerTitleAttribute == null) ? string.Empty : headerTitleAttribute.Value;
                    string oldHeaderText = (headerTextAttribute == null) ? string.Empty : headerTextAttribute.Value;

                    // Entry 1 and header-count are overwritten; other numbered keys already on the
                    // header are not removed.
                    newHeaderArticle.Values["header-count"] = 1;
                    newHeaderArticle.Values[String.Format("header-image-{0}", 1)] =
                        oldHeaderImage.IntelligentBuildObjectIDString(ObjectType.Image);
                    if (oldHeaderTitle != "Inhalte bearbeiten") {
                        newHeaderArticle.Values[String.Format("header-title-{0}", 1)] =
                            oldHeaderTitle;
                    }
                    if (oldHeaderText != "Bewegen Sie die Maus über den Inhalt, den Sie ändern wollen und klicken dann auf den Button \"Bearbeiten\".") {
                        newHeaderArticle.Values[String.Format("header-description-{0}", 1)] =
                            oldHeaderText;
                    }
                    // Unghost runs before Store. The notify mode is always AfterStoreExisting,
                    // because the article already existed.
                    newHeaderArticle.Unghost();
                    newHeaderArticle.Store();
                    _project.InheritancePropagationManager.NotifyPageItemChanged(newHeaderArticle,
                        Webbing.PageItems.Inheritance.Helper.InheritancePageItemNotifyMode.AfterStoreExisting);

                    return new ProcessedHeaderInfo {
                        OldHeaderLocation = HeaderLocation.Attribute,
                        Page = page,
                        CreatedPageItemID = newHeaderArticle.ID,
                        CreatedPageItemValues = (StringObjectDictionary)newHeaderArticle.Values.Clone(),
                        OldHeaderAttributeInfo = new HeaderOnPageLocator.AttributeInfo {
                            ImageOid = oldHeaderImage,
                            PageID = (headerImageAttribute == null) ? 0 : headerImageAttribute.PageID,
                            Title = oldHeaderTitle,
                            Text = oldHeaderText
                        }
                    };
                }
            }
        }

        // Private Methods (1) 

        private static bool equalsInfoInAttributes(WebPageItem existingHeader, IEnumerable<ProcessedHeaderInfo> processedHeaderInfos) {
            // The most recent record wins, and it must come from an attribute migration of this
            // header or of one it inherits from.
            ProcessedHeaderInfo machingProcessedHeaderInfo = processedHeaderInfos
                .LastOrDefault(i => HeaderHelper.IsSameArticleOrInheritingFrom(i.CreatedPageItemID, existingHeader) && i.OldHeaderLocation == HeaderLocation.Attribute);
            if (machingProcessedHeaderInfo != null) {
                // The attributes are read from the header's own page, which can differ from the
                // page passed to the public method.
                WebPage pageOfHeader = existingHeader.Page;

                WebAttribute headerImageAttribute = pageOfHeader.GetInheritedAttribute("header_image");
                WebAttribute headerTitleAttribute = pageOfHeader.GetInheritedAttribute("header_title");
                WebAttribute headerTextAttribute = pageOfHeader.GetInheritedAttribute("header_text");
                string oldHeaderImage = (headerImageAttribute == null) ? string.Empty : headerImageAttribute.Value;
                string oldHeaderTitle = (headerTitleAttribute == null) ? string.Empty : headerTitleAttribute.Value;
                string oldHeaderText = (headerTextAttribute == null) ? string.Empty : headerTextAttribute.Value;

                // These comparisons are case-sensitive and ordinal, unlike the case-insensitive
                // checks in the article and layout migrations.
                return machingProcessedHeaderInfo.OldHeaderAttributeInfo.ImageOid == oldHeaderImage
                    && machingProcessedHeaderInfo.OldHeaderAttributeInfo.Title == oldHeaderTitle
                    && machingProcessedHeaderInfo.OldHeaderAttributeInfo.Text == oldHeaderText;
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
    // CoreHeaderMigrationCreatorFromOldHeaderInAttributes
}
