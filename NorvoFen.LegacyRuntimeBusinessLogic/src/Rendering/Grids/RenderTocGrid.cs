/*
 * Renders a table-of-contents grid for one page area. The parameters name the item template and
 * may override the area taken from the rendering context. PrepareRendering loads that template and
 * finds the position of the first active table-of-contents article in the area. It then fills
 * Items, in sorted order, with the active, named articles and databases placed after that article.
 * FormatGridItem is called for each current item: it expands the template text and passes the
 * result through the page plug-in's article or database hook.
 */
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Grids
{
  public class RenderTocGrid : RenderMenuGridBase
  {
    private string _areaName;
    private ItemTemplate _itemTemplate;
    private string _itemTemplateName;

    public RenderTocGrid(IRuntimeBusinessLogicHost host, RenderDispatcher dispatcher, RenderingContext context
      , IRenderingInputOutputContexts inputOutputContexts)
      : base(host, dispatcher, context, inputOutputContexts)
    {
      // This is the default area, which FillFromParameters replaces only when a non-empty
      // area-name parameter is given.
      _areaName = context.AreaName;
    }

    protected override GridTemplate.GridTemplateType GridType => GridTemplate.GridTemplateType.Toc;

    public override void FillFromParameters(StringStringDictionary parameters)
    {
      base.FillFromParameters(parameters);
      _itemTemplateName = parameters["item-template"];
      if (!string.IsNullOrEmpty(parameters["area-name"]))
      {
        _areaName = parameters["area-name"];
      }

      // The item template is mandatory; an empty or missing value raises a RenderException after
      // the base parameters and the area name have already been applied.
      if (string.IsNullOrEmpty(_itemTemplateName))
      {
        throw new RenderException(Resources.Str_RenderWebArticleOverviewGrid_ValueForArticleoverviewTemplateItemtemplate);
      }
    }

    protected override void PrepareRendering()
    {
      base.PrepareRendering();
      // The list is cleared first, so preparing again rebuilds it instead of appending to the
      // earlier items.
      Items.Clear();
      _itemTemplate = TemplateProject.ItemTemplateManager.GetItemTemplate(_itemTemplateName, ItemTemplateType.Toc);

      // position of toc
      WebPageItemCollection relevantPageItems = WebProject.PageManager.GetPageItems(WebPage, _areaName, PageItemRetrieveActiveMode.OnlyActive);
      // This keeps its default value when no active article in the area has Toc meta info; the
      // loop stops at the first match.
      PageItemPositionInfo tocItemPos = new PageItemPositionInfo();
      if (relevantPageItems != null)
      {
        foreach (WebPageItem pageItem in relevantPageItems)
        {
          if (WebPageItemManager.IsItemActive(pageItem))
          {
            RenderGridItemValues item = new RenderGridItemValues {PageItem = pageItem};
            if (item.PageItem.Type == PageItemType.Article)
            {
              if (item.PageItem is WebArticle tocArticle && tocArticle.MetaInfo == PageItemMetaInfo.Toc)
              {
                tocItemPos = tocArticle.GetPositionInfo();
                break;
              }
            }
          }
        }
      }

// add items
      if (relevantPageItems != null)
      {
        relevantPageItems.FullSort(false);
        foreach (var pageItem in relevantPageItems)
        {
          var pageItemName = pageItem.Name.Trim();
          // Only items positioned after the table-of-contents article pass, so the article itself
          // and everything before it are skipped, as are names that are blank after trimming.
          if (!string.IsNullOrEmpty(pageItemName) && ((pageItem.GetPositionInfo() > tocItemPos) &&
               WebPageItemManager.IsItemActive(pageItem)))
          {
            RenderGridItemValues item = GetPageItemMacros(pageItem);
            // Only article and database items are added; items of other types pass the filter but
            // are not listed.
            if (item.PageItem.Type == PageItemType.Article)
            {
              if (item.PageItem is WebArticle article)
              {
                if (article.Values != null)
                {
                  foreach (string key in article.Values.Keys)
                  {
                    // Article values overwrite the macros from GetPageItemMacros, so a value whose
                    // key matches a macro replaces it.
                    item.Values[key] = article.Values[key];
                  }
                }
              }
              Items.Add(item);
            }
            else if (item.PageItem.Type == PageItemType.Database)
            {
              Items.Add(item);
            }
          }
        }
      }
    }

    protected override string FormatGridItem()
    {
      string formatedItem = string.Empty;
      // With no current item an empty string is returned; otherwise _itemTemplate, set in
      // PrepareRendering, must already be loaded.
      if (CurrentGridItem != null)
      {
        formatedItem = _itemTemplate.TextCode;
        formatedItem = ProcessItemDataMacros(formatedItem, Context, _itemTemplate.EmptyItemCode);
        if (CurrentGridItem.PageItem.Type == PageItemType.Article)
        {
          if (PlugIn != null)
          {
            formatedItem = PlugIn.OnRenderArticle(formatedItem, this);
          }
        }
        else if (CurrentGridItem.PageItem.Type == PageItemType.Database)
        {
          if (PlugIn != null)
          {
            formatedItem = PlugIn.OnRenderDatabase(formatedItem, this);
          }
        }
      }
      return formatedItem;
    }
  }
}
