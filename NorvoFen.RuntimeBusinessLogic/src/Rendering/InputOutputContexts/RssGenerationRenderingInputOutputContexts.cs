/*
 * Rendering context for producing the RSS output of a single article. Every area lookup returns
 * that one article, every rendered page is flagged for publishing, and output paths come from the
 * project's page manager.
 */
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.InputOutputContexts
{

  public class RssGenerationRenderingInputOutputContexts : BaseRenderingInputOutputContexts
  {
    #region fields

    WebArticle _article;
    private readonly IRenderingInputOutputContexts _cloneFrom;

    #endregion


    #region ctors

    public RssGenerationRenderingInputOutputContexts(IRenderingInputOutputContexts cloneFrom, WebProject project, WebArticle article)
      : base(project)
    {
      _article = article;
      _cloneFrom = cloneFrom;
    }

    #endregion


    #region implementation of ...

    public override bool AllAddRenderedPagesToBeAddedToPublishing
    {
      get
      {
        return true;
      }
    }
    /// <summary>
    /// All arguments are ignored: for any page, area or flavor the result is a new one-item list
    /// holding the article given to the constructor.
    /// </summary>
    public override IEnumerable<WebArticle> GetArticlesForArea(OutputFlavor currentlyRenderedOutputFlavor, WebPage page, int articleID, string areaName)
    {
      return new List<WebArticle>() { _article };
    }

    /// <summary>
    /// Passes page, layout and storeInformation unchanged to
    /// PageManager.GetAbsolutePageOutputFilePath.
    /// </summary>
    public override System.IO.FileInfo GetOutputFilePath(WebPage page, Layout layout, StoreInformation storeInformation)
    {
      return Project.PageManager.GetAbsolutePageOutputFilePath(page, layout, storeInformation);
    }

    #endregion
  }

}
