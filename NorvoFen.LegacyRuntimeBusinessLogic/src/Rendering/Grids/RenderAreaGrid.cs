/*
 * Renders one named area of a page as a grid whose cells are page items, so the concrete grid is
 * chosen by the "subtype" parameter in Construct. FillFromParameters must run before the item
 * helpers: it reads the area settings, rejects a blank area name or style filter, and stores a
 * context carrying the area name as NewContext, which Context then returns.
 * PrepareOnePageItemRendering decides whether an item is shown, picks its item template and merges
 * its style values. FormatCurrentPageItemGridItem turns CurrentGridItem into markup: articles
 * through their template and item macros, databases through a nested database grid. Render appends
 * the freeware notice after the base grid output.
 */
using System;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Data;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Macros;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Databases;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using ConvertHelper = Ralvenor.VoyagerLibrary.Common.ConvertHelper;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Grids
{
  public abstract class RenderAreaGrid : RenderGrid
  {
    protected RenderAreaGrid(
      IRuntimeBusinessLogicHost host,
      RenderDispatcher dispatcher,
      RenderingContext context,
      IRenderingInputOutputContexts inputOutputContexts)
      : base(host, dispatcher, context, inputOutputContexts)
    {
      // Starts with the area name of the incoming context; FillFromParameters later replaces it
      // with the "area-name" parameter.
      this.AreaName = context.AreaName;
    }

    public string AreaName { get; private set; }

    public string UIAreaName { get; private set; }

    public int OrderPosition { get; private set; }

    public int MaxColumns { get; private set; }

    protected override GridTemplate.GridTemplateType GridType
    {
      get { return GridTemplate.GridTemplateType.Area; }
    }

    public override RenderingContext Context
    {
      get { return this.NewContext; }
    }

    protected int PageItemID { get; set; }

    protected RenderingContext NewContext { get; set; }

    protected string ValidArticleStyleNames { get; set; }

    #region Overrides

    /// <summary>
    /// A "subtype" of exactly "pageitems" gives the page-items grid; a missing key or any other
    /// value falls through to the paragraphs grid.
    /// </summary>
    public static RenderGrid Construct(
      IRuntimeBusinessLogicHost host,
      RenderDispatcher dispatcher,
      RenderingContext context,
      IRenderingInputOutputContexts inputOutputContexts,
      StringStringDictionary parameters)
    {
      if (parameters.ContainsKey("subtype") && parameters["subtype"] == "pageitems")
      {
        return new RenderAreaPageItemsGrid(host, dispatcher, context, inputOutputContexts);
      }
      return new RenderAreaParagraphsGrid(host, dispatcher, context, inputOutputContexts);
    }

    public override string Render()
    {
      string renderedCode = base.Render();

      //////////////////////////////////////////////////////////////
      // Handle free versions
      renderedCode = renderedCode + new FreewareVersionNoticeController(Host, AreaName, Page).GetFreewareVersionAddCode();

      return renderedCode;
    }

    public override void FillFromParameters(StringStringDictionary parameters)
    {
      base.FillFromParameters(parameters);

      // Defaults to "*" only when the key is absent, so an explicitly empty value still reaches
      // the check below and throws.
      ValidArticleStyleNames = parameters.GetValueOrDefault("valid-articlestyle", "*");
      AreaName = parameters["area-name"];
      UIAreaName = parameters["area-name-ui"];
      OrderPosition = ConvertHelper.ToInt32(parameters["orderposition"]);
      MaxColumns = ConvertHelper.ToInt32(parameters["max-columns"]);
      // A missing page item ID becomes 0, which PrepareOnePageItemRendering treats as "no single
      // item requested".
      PageItemID = ConvertHelper.ToInt32(parameters.GetValueOrDefault("page-item-id", "0"));

      if (string.IsNullOrEmpty(AreaName))
      {
        throw new RenderException(Resources.Str_RenderAreaGrid_MissingValueForGridtemplateAreaname);
      }

      if (string.IsNullOrEmpty(ValidArticleStyleNames))
      {
        throw new RenderException(Resources.Str_RenderAreaGrid_MissingValueForAreaTemplateValidarticlestyle);
      }

      // Context resolves to NewContext, so the area name written here is the one passed on to item
      // macro processing and to nested database grids.
      RenderingContext newContext = Context;
      newContext.AreaName = AreaName;
      this.NewContext = newContext;
    }

    #endregion

    /// <summary>
    /// Reads a project-wide attribute and converts it with ConvertHelper.ToBoolean.
    /// </summary>
    private bool isAttributeTrue(string name)
    {
      return ConvertHelper.ToBoolean(WebProject.AttributeManager.GetGlobalAttribute(name));
    }

    /// <summary>
    /// Returns null when the item is skipped. An item is rendered if a specific page item ID was
    /// given, if the item is active, or if the preview flavor is being rendered and the global
    /// attribute "preview_show_inactive_articles" is true. For example, an inactive article in the
    /// normal output flavor with PageItemID 0 returns null.
    /// </summary>
    protected RenderGridItemValues PrepareOnePageItemRendering(WebPageItem pageItem)
    {
      if ((this.PageItemID > 0) ||
          (WebPageItemManager.IsItemActive(pageItem)) ||
          ((Dispatcher.Page.Engine.CurrentlyRenderedOutputFlavor == OutputFlavor.PreviewFlavor) &&
           (isAttributeTrue("preview_show_inactive_articles"))))
      {
        RenderGridItemValues gridItem = GetPageItemMacros(pageItem);
        // Only articles get a template picked here; other item types keep whatever
        // GetPageItemMacros put on the grid item.
        if (gridItem.PageItem.Type == PageItemType.Article)
        {
          WebArticle article = pageItem as WebArticle;
          if (article != null)
          {
            // PreparePageItemRendering
            string itemTemplateName = article.ItemTemplateName;
            string styleName = article.StyleName;
            // The meta info picks the template type: Toc, SiteMap to Navigation, Overview to
            // WebArticleOverview, anything else to Article. Each chosen template is stored as a
            // Clone() of the looked-up one.
            switch (article.MetaInfo)
            {
              case PageItemMetaInfo.Toc:
                gridItem.ItemTemplate =
                  TemplateProject.ItemTemplateManager.GetItemTemplate(itemTemplateName, ItemTemplateType.Toc, styleName).
                    Clone();
                break;
              case PageItemMetaInfo.SiteMap:
                gridItem.ItemTemplate =
                  TemplateProject.ItemTemplateManager.GetItemTemplate(itemTemplateName,
                                                                      ItemTemplateType.Navigation, styleName).Clone();
                break;
              case PageItemMetaInfo.Overview:
                  gridItem.ItemTemplate =
                      TemplateProject.ItemTemplateManager.GetItemTemplate(itemTemplateName,
                                                                          ItemTemplateType.WebArticleOverview, styleName).
                          Clone();
                  break;
              default:
                ItemTemplate itemTemplate = TemplateProject.ItemTemplateManager.GetItemTemplate(itemTemplateName,
                                                                                   ItemTemplateType.Article, styleName);
                // Only the Article branch checks for a missing template; the message carries the
                // page name and ID, with -1 standing in when there is no page.
                if (itemTemplate == null)
                {
                  throw
                    new Exception(
                      string.Format(
                        Resources.RenderAreaGridNoArticleItemTemplateFound,
                        WebPage==null?null:WebPage.NameOrTitle,
                        WebPage==null?-1:WebPage.ID,
                        itemTemplateName,
                        styleName));
                }
                gridItem.ItemTemplate = itemTemplate.Clone();
                break;
            }
            // Style values are merged into the item's values, and a key that already exists is
            // overwritten by the style value.
            StringObjectDictionary valuesForArticle = Page.Styles.ApplyStyleFormat(article);
            if (valuesForArticle != null)
            {
              foreach (string key in valuesForArticle.Keys)
              {
                gridItem.Values[key] = valuesForArticle[key];
              }
            }
          }
        }
        return gridItem;
      }
      return null;
    }

    /// <summary>
    /// Returns markup for CurrentGridItem. Item types other than article and database give an empty
    /// string.
    /// </summary>
    protected string FormatCurrentPageItemGridItem()
    {
      string gridItemRenderOutput = string.Empty;

      // No current item means an unfilled cell, which gets the empty-item code of the last
      // prepared item's template.
      if (this.CurrentGridItem != null)
      {
        if (CurrentGridItem.PageItem.Type == PageItemType.Article)
        {
          if (CurrentGridItem.ItemTemplate == null)
          {
            throw new Exception(string.Format("The item template for the grid for page item '{0}' is NULL.",
                                              CurrentGridItem.PageItem.Name));
          }

          gridItemRenderOutput = CurrentGridItem.ItemTemplate.TextCode;

          // Process item data macros
          gridItemRenderOutput = ProcessItemDataMacros(gridItemRenderOutput, NewContext,
                                                       CurrentGridItem.ItemTemplate.EmptyItemCode);

          // The plug-in hook sees the fully macro-processed article markup and may replace it.
          if (PlugIn != null)
          {
            gridItemRenderOutput = PlugIn.OnRenderArticle(gridItemRenderOutput, this);
          }
        }
        else if (CurrentGridItem.PageItem.Type == PageItemType.Database)
        {
          WebDatabase webDatabase = CurrentGridItem.PageItem as WebDatabase;
          if (webDatabase != null)
          {
            // Gives the item a template named after the database's grid template.
            CurrentGridItem.ItemTemplate=new ItemTemplate(TemplateProject) { Name = webDatabase.GridTemplateName};
            StringStringDictionary dic = new StringStringDictionary();
            dic["grid-template"] = webDatabase.GridTemplateName;
            // The nested grid is set to one column with "rows" 0 and is filled with the same host,
            // dispatcher, NewContext and input/output contexts as this grid.
            dic["cols"] = "1";
            dic["rows"] = "0";
            RenderGrid dbGrid = new RenderDatabaseGrid(Host,Dispatcher, NewContext, InputOutputContexts, webDatabase);
            dbGrid.FillFromParameters(dic);

            gridItemRenderOutput = dbGrid.Render();
            if (PlugIn != null)
            {
              gridItemRenderOutput = PlugIn.OnRenderDatabase(gridItemRenderOutput, this);
            }
          }
        }
      }
      else
      {
        if ((Items != null) && (Items.Count > 0))
        {
          gridItemRenderOutput = Items[Items.Count - 1].ItemTemplate.EmptyItemCode;
        }
        else
        {
          Log.LogWarning(Resources.RenderAreaGrid_FormatGridItem_The_items_for_the_area_grid_are_empty_);
          gridItemRenderOutput = string.Empty;
        }
      }

      return gridItemRenderOutput;
    }

    /// <summary>
    /// The "target" and "nofollow" macro parameters are answered from the current item's values
    /// under the macro name plus a suffix; for name "link" with parameter "target" the value comes
    /// from "link_target". All other parameters go to the base class.
    /// </summary>
    protected override bool OnNeedItemMacroInformation(ref string value, string name, string parameter)
    {
      switch (parameter)
      {
        case "target":
          value = Convert.ToString(CurrentGridItem.Values[name + "_target"]);
          return true;
        case "nofollow":
          value = Convert.ToString(CurrentGridItem.Values[name + "_nofollow"]);
          return true;
      }
      return base.OnNeedItemMacroInformation(ref value, name, parameter);
    }
  }
}
