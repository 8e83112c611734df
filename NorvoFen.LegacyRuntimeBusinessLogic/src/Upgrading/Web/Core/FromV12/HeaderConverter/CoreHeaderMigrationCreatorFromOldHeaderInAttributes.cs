/*
 * Moves a page's legacy header, held in the inherited page attributes "header_image",
 * "header_title" and "header_text", into a single sliding-header article. The public method either
 * creates that article with style defaults or rewrites the header already on the page, filling
 * slot 1 of the numbered "header-*" values. It then stores the article and notifies the project's
 * inheritance propagation manager. It returns a ProcessedHeaderInfo holding a clone of the article
 * values and the attribute values as read. equalsInfoInAttributes uses such earlier results to
 * skip a page whose attributes have not changed.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12.HeaderConverter
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using AppHost;
    using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts;
    using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Tools;
    using Webbing.Attributes;
    using Webbing.Base;
    using Webbing.Misc;
    using Webbing.PageItems;
    using Webbing.PageItems.Articles;
    using Webbing.PageItems.Common;
    using Webbing.PageItems.Inheritance.Helper;
    using Webbing.Pages;
    using Webbing.Projects;
    using Webbing.Projects.Create;
    using Webbing.Styles;
    using Ralvenor.VoyagerLibrary.Common;
    using NorvoFen.CommonInterfaces;

    internal sealed class CoreHeaderMigrationCreatorFromOldHeaderInAttributes
    {
        private readonly IRuntimeBusinessLogicHost _host;
        private readonly WebProject _project;

        /// <summary>
        /// Initializes a new instance of the <see cref="CoreHeaderMigrationCreatorFromOldHeaderInAttributes"/> class.
        /// </summary>
        public CoreHeaderMigrationCreatorFromOldHeaderInAttributes(IRuntimeBusinessLogicHost host, WebProject project)
        {
            _host = host;
            _project = project;
        }

        /// <summary>
        /// Creates the new header from old header in attributes on page.
        /// </summary>
        /// <returns>Return a processed header info or null.</returns>
        public ProcessedHeaderInfo CreateNewHeaderFromOldHeaderInAttributesOnPage(WebPage page, IEnumerable<ProcessedHeaderInfo> processedHeaderInfos)
        {
            // A null result means the page has no new-style header yet, so one is created;
            // otherwise the existing header is rewritten.
            var existingHeader = HeaderHelper.GetNewHeaderArticleOnPage(page);
            if (existingHeader == null)
            {
                // The create path needs the sliding-header style; without it nothing is created
                // and null is returned.
                var newHeaderStyle = _project.StyleManager.GetArticleStyleByMetaInfo(PageItemMetaInfo.SlidingPageHeader, WebStyleLookupKind.Bubble);
                if (newHeaderStyle != null)
                {
                    // take attributes that contain an image

                    var layout = _project.SettingsLayout.Layout;
                    var helperLayout = new LayoutItemReadWriterHelperController(_host, _project, layout);
                    // The area lookup ID is the style's "_areaLookupUniqueID" default, resolved
                    // through template or layout, with "Header" used when the conversion yields
                    // null.
                    var headerArticleUniqueID = ConvertHelper.ToString(helperLayout.GetItemFromTemplateOrLayout(newHeaderStyle.GetDefault("_areaLookupUniqueID"))) ?? "Header";

                    if (!string.IsNullOrEmpty(headerArticleUniqueID))
                    {
                        var newHeaderArticle = WebProjectCreationController.CreateNewArticle(page, headerArticleUniqueID, newHeaderStyle, true);

                        WebPageItemManager.FillDefaultValuesFromStyle(newHeaderArticle, newHeaderStyle, WebStyleLookupKind.Bubble);

                        // A missing attribute is treated as an empty string in the three lines
                        // below.
                        var imageAttribute = page.GetInheritedAttribute("header_image");
                        var titleAttribute = page.GetInheritedAttribute("header_title");
                        var textAttribute = page.GetInheritedAttribute("header_text");
                        var headerImageOid = imageAttribute == null ? string.Empty : imageAttribute.Value;
                        var headerTitle = titleAttribute == null ? string.Empty : titleAttribute.Value;
                        var headerText = textAttribute == null ? string.Empty : textAttribute.Value;

                        // The attributes describe one image, one title and one text, so the count
                        // is fixed at 1 and only slot 1 is written.
                        newHeaderArticle.Values["header-count"] = 1;
                        newHeaderArticle.Values[string.Format("header-image-{0}", 1)] = WebHelper.IntelligentBuildObjectIDString(headerImageOid, ObjectType.Image);

                        // prevent overwriting new article style defaults with ones that couldn't be found
                        if (headerTitle != "Inhalte bearbeiten")
                        {
                            newHeaderArticle.Values[string.Format("header-title-{0}", 1)] = headerTitle;
                        }

                        if (headerText != "Bewegen Sie die Maus über den Inhalt, den Sie ändern wollen und klicken dann auf den Button \"Bearbeiten\".")
                        {
                            newHeaderArticle.Values[string.Format("header-description-{0}", 1)] = headerText;
                        }

                        // IsEmpty is read before Inherit and Store because it selects the notify
                        // mode below: AfterStoreNew when the article was empty, otherwise
                        // AfterStoreExisting.
                        var isHeaderNew = newHeaderArticle.IsEmpty;

                        newHeaderArticle.Inherit();

                        newHeaderArticle.Store();
                        // The propagation manager is told only after Store, so it is notified
                        // about the stored article.
                        _project.InheritancePropagationManager.NotifyPageItemChanged(
                            newHeaderArticle,
                            isHeaderNew ? InheritancePageItemNotifyMode.AfterStoreNew : InheritancePageItemNotifyMode.AfterStoreExisting);

                        // The cloned values become the snapshot kept in the returned record.
                        var oldCreatedPageItemValues = (StringObjectDictionary)newHeaderArticle.Values.Clone();

                        // The attribute values are recorded exactly as read, including empty
                        // strings and the skipped literals. PageID falls back to 0 when no image
                        // attribute exists. equalsInfoInAttributes compares against these recorded
                        // values on a later run.
                        return new ProcessedHeaderInfo()
                        {
                            OldHeaderLocation = HeaderLocation.Attribute,
                            Page = page,
                            CreatedPageItemID = newHeaderArticle.ID,
                            CreatedPageItemValues = oldCreatedPageItemValues,
                            OldHeaderAttributeInfo = new HeaderOnPageLocator.AttributeInfo()
                            {
                                ImageOid = headerImageOid,
                                PageID = imageAttribute == null ? 0 : imageAttribute.PageID,
                                Title = headerTitle,
                                Text = headerText,
                            },
                        };
                    }
                }

                return null;
            }
            else
            {
                // check if data in attributes changed

                if (equalsInfoInAttributes(existingHeader, processedHeaderInfos))
                {
                    // The latest matching record holds exactly the attribute values read now, so
                    // the existing header is left as it is.
                    return null;
                }

                // The cast throws if the existing header is not a WebArticle; unlike the create
                // path, this branch needs no header style.
                var existingHeaderArticle = (WebArticle)existingHeader;

                // take attributes that contain an image

                var imageAttribute = page.GetInheritedAttribute("header_image");
                var titleAttribute = page.GetInheritedAttribute("header_title");
                var textAttribute = page.GetInheritedAttribute("header_text");
                var headerImageOid = imageAttribute == null ? string.Empty : imageAttribute.Value;
                var headerTitle = titleAttribute == null ? string.Empty : titleAttribute.Value;
                var headerText = textAttribute == null ? string.Empty : textAttribute.Value;

                // fill values
                existingHeaderArticle.Values["header-count"] = 1;
                // Only the count and slot 1 are rewritten. Further numbered slots that an earlier
                // multi-item header left in Values stay, but "header-count" now says 1.
                existingHeaderArticle.Values[string.Format("header-image-{0}", 1)] = WebHelper.IntelligentBuildObjectIDString(headerImageOid, ObjectType.Image);

                // prevent overwriting new article style defaults with ones that couldn't be found
                if (headerTitle != "Inhalte bearbeiten")
                {
                    existingHeaderArticle.Values[string.Format("header-title-{0}", 1)] = headerTitle;
                }

                if (headerText != "Bewegen Sie die Maus über den Inhalt, den Sie ändern wollen und klicken dann auf den Button \"Bearbeiten\".")
                {
                    existingHeaderArticle.Values[string.Format("header-description-{0}", 1)] = headerText;
                }

                existingHeaderArticle.Unghost();

                existingHeaderArticle.Store();
                // This article already existed, so the notification always uses
                // AfterStoreExisting.
                _project.InheritancePropagationManager.NotifyPageItemChanged(
                    existingHeaderArticle,
                    InheritancePageItemNotifyMode.AfterStoreExisting);

                var oldCreatedPageItemValues = (StringObjectDictionary)existingHeaderArticle.Values.Clone();

                return new ProcessedHeaderInfo()
                {
                    OldHeaderLocation = HeaderLocation.Attribute,
                    Page = page,
                    CreatedPageItemID = existingHeaderArticle.ID,
                    CreatedPageItemValues = oldCreatedPageItemValues,
                    OldHeaderAttributeInfo = new HeaderOnPageLocator.AttributeInfo()
                    {
                        ImageOid = headerImageOid,
                        PageID = imageAttribute == null ? 0 : imageAttribute.PageID,
                        Title = headerTitle,
                        Text = headerText,
                    },
                };
            }
        }

        /// <summary>
        /// Equalses the info in attributes.
        /// </summary>
        /// <param name="processedHeaderInfos">The processed header infos.</param>
        /// <returns>Returns true when equal.</returns>
        private static bool equalsInfoInAttributes(WebPageItem existingHeader, IEnumerable<ProcessedHeaderInfo> processedHeaderInfos)
        {
            var processedHeaderInfo = processedHeaderInfos
                .LastOrDefault(i => HeaderHelper.IsSameArticleOrInheritingFrom(i.CreatedPageItemID, existingHeader) && i.OldHeaderLocation == HeaderLocation.Attribute);

            if (processedHeaderInfo != null)
            {
                var page = existingHeader.Page;
                var imageAttribute = page.GetInheritedAttribute("header_image");
                var titleAttribute = page.GetInheritedAttribute("header_title");
                var textAttribute = page.GetInheritedAttribute("header_text");
                var headerImageOid = imageAttribute == null ? string.Empty : imageAttribute.Value;
                var headerTitle = titleAttribute == null ? string.Empty : titleAttribute.Value;
                var headerText = textAttribute == null ? string.Empty : textAttribute.Value;

                return
                    processedHeaderInfo.OldHeaderAttributeInfo.ImageOid == headerImageOid &&
                    processedHeaderInfo.OldHeaderAttributeInfo.Title == headerTitle &&
                    processedHeaderInfo.OldHeaderAttributeInfo.Text == headerText;
            }

            return false;
        }
    }
}
