/*
 * Detects where a page's pre-upgrade header is: in header-styled articles on the page or its
 * nearest ancestor, in the header_image, header_title and header_text attributes, or in a stock
 * image from the project's layout. HasHeaderOnPage tries the allowed places in the caller's order
 * and reports the first hit. The check methods are also called directly to fetch the header data.
 * The layout check ignores the page and depends only on the constructor's project.
 */
using System;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Template.Layouts.Stocks;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV12.HeaderConverter
{
	using WebProject = NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject;
  internal class HeaderOnPageLocator
  {
    private readonly IRuntimeBusinessLogicHost _host;
    private readonly WebProject _project;

    public HeaderOnPageLocator(IRuntimeBusinessLogicHost host, WebProject project)
    {
      _host = host;
      _project = project;
    }

    public HeaderLocation? HasHeaderOnPage(WebPage page, HeaderLocation[] allowedLocations, bool allowInheritLookup)
    {
      // Order matters. With Article, Attribute, Layout, a page holding both an article header and
      // attributes reports Article. Null means none of the places held a header.
      foreach (var loc in allowedLocations)
      {
        switch (loc)
        {
          case HeaderLocation.Article:
            WebArticle[] headerLocale = CheckGetLocaleHeaderOnPage(page);
            if (headerLocale.Length > 0)
              return HeaderLocation.Article;
            break;
          case HeaderLocation.Attribute:
            var headerAttr = CheckGetAttributeHeaderOnPage(page, allowInheritLookup);
            if (headerAttr != null)
              return HeaderLocation.Attribute;
            break;
          case HeaderLocation.Layout:
            var headerImageStock = CheckGetLayoutHeader();
            if (headerImageStock != null)
              return HeaderLocation.Layout;
            break;
          default:
            throw new ArgumentOutOfRangeException();
        }
      }
      return null;
    }

    public WebArticle[] CheckGetLocaleHeaderOnPage(WebPage page)
    {
      // Climbs through ParentPageOrProjectFolder and stops at the first level with matches, so an
      // ancestor's header is used only when the page has none. The loop ends once the parent is
      // null.
      while (page != null)
      {
        // Only active items count. The style must be exactly Header under case-sensitive ordinal
        // comparison, while either area name may match.
        var headerLocale = _project.PageManager.GetPageItems(page, NorvoFen.RuntimeBusinessLogic.Webbing.Pages.PageActiveMode.Active)
          .Where(
            pi =>
              pi.Type == PageItemType.Article &&
              (pi.AreaName == "Header" || pi.AreaNameIntelligent == "Header") &&
              StringComparer.Ordinal.Equals(pi.StyleName, "Header"))
          .Cast<WebArticle>()
          .ToArray();
        if (headerLocale.Length > 0)
          return headerLocale;
        // try again on parent page
        page = page.ParentPageOrProjectFolder;
      }
      // An empty array, not null, means no header, and HasHeaderOnPage tests it through Length.
      return new WebArticle[] {};
    }

    /// <summary>
    /// Header data read from page attributes. PageID is the page holding the image attribute, or 0
    /// when there is none.
    /// </summary>
    public class AttributeInfo
    {
      public int PageID { get; set; }
      public string ImageOid { get; set; }
      public string Title { get; set; }
      public string Text { get; set; }
    }

    public static AttributeInfo CheckGetAttributeHeaderOnPage(WebPage page, bool allowInheritLookup)
    {
      var headerImageAttr = page.GetInheritedAttribute("header_image");
      var headerTitleAttr = page.GetInheritedAttribute("header_title");
      var headerTextAttr = page.GetInheritedAttribute("header_text");
      // Without inherit lookup, only an image set on this page itself counts. Title and text may
      // still come from an ancestor.
      if (!allowInheritLookup && headerImageAttr != null && headerImageAttr.PageID != page.ID)
        return null;
      var headerImageOid = headerImageAttr == null ? string.Empty : headerImageAttr.Value;
      var headerTitle = headerTitleAttr == null ? string.Empty : headerTitleAttr.Value;
      var headerText = headerTextAttr == null ? string.Empty : headerTextAttr.Value;
      // The image is required, so title or text alone give null. Two fixed default texts are
      // turned into empty strings.
      var attributeHeader = string.IsNullOrEmpty(headerImageOid)
        ? null
        : new AttributeInfo
        {
          ImageOid = headerImageOid,
          Title = headerTitle == "Inhalte bearbeiten" ? string.Empty : headerTitle,
          Text = headerText == "Bewegen Sie die Maus über den Inhalt, den Sie ändern wollen und klicken dann auf den Button \"Bearbeiten\"." ? string.Empty : headerText,
          PageID = headerImageAttr == null ? 0 : headerImageAttr.PageID
        };
      return attributeHeader;
    }

    public static AttributeInfo ForceCheckGetAttributeHeaderOnPage(WebPage page, bool allowInheritLookup)
    {
      var headerImageAttr = page.GetInheritedAttribute("header_image");
      var headerTitleAttr = page.GetInheritedAttribute("header_title");
      var headerTextAttr = page.GetInheritedAttribute("header_text");
      // Stricter about inheritance: when inheritance is not allowed, any of the three attributes
      // coming from another page rejects the lookup.
      if (!allowInheritLookup && (headerImageAttr != null && headerImageAttr.PageID != page.ID || headerTitleAttr != null && headerTitleAttr.PageID != page.ID || headerTextAttr != null && headerTextAttr.PageID != page.ID))
        return null;
      var headerImageOid = headerImageAttr == null ? string.Empty : headerImageAttr.Value;
      var headerTitle = headerTitleAttr == null ? string.Empty : headerTitleAttr.Value;
      var headerText = headerTextAttr == null ? string.Empty : headerTextAttr.Value;
      // Looser about content: a title or text alone is enough, so the layout image can be paired
      // with attribute texts.
      var attributeHeader = string.IsNullOrEmpty(headerImageOid) && string.IsNullOrEmpty(headerTitle) && string.IsNullOrEmpty(headerText)
        ? null
        : new AttributeInfo
        {
          ImageOid = headerImageOid,
          Title = headerTitle == "Inhalte bearbeiten" ? string.Empty : headerTitle,
          Text = headerText == "Bewegen Sie die Maus über den Inhalt, den Sie ändern wollen und klicken dann auf den Button \"Bearbeiten\"." ? string.Empty : headerText,
          PageID = headerImageAttr == null ? 0 : headerImageAttr.PageID
        };
      return attributeHeader;
    }

    public LayoutStockImage CheckGetLayoutHeader()
    {
      var headerImageFromLayoutStock = HeaderImageFromLayoutLocator.GetStockImage(_host, _project);
      return headerImageFromLayoutStock;
    }
  }
}
