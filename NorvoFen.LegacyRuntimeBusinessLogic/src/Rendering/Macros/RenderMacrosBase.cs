/*
 * Base for macro processors that render through a shared dispatcher. It keeps the dispatcher, the
 * rendering context and the input/output contexts, and reaches the page, engine, log, web page,
 * projects and plug-in through the dispatcher's current page. Process calls DoInitialize and then
 * DoProcess on every call, so derived classes reinitialize before each text is processed.
 */
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Macros
{ 
  public abstract class RenderMacrosBase : IRenderEnvironment
  {
    protected RenderMacrosBase(RenderDispatcher dispatcher, RenderingContext context
      , IRenderingInputOutputContexts inputOutputContexts)
    {
      _dispatcher = dispatcher;
      _context = context;
      _inputOutputContexts = inputOutputContexts;
    }

    protected RenderingContext Context => _context;
    protected StringStringDictionary Macros => _macros;

    protected StoreInformation StoreInformation => Engine.StoreInformation;
    protected bool MakeAllRenderedUrlsAbsolute 
    {
      get { return Engine.MakeAllRenderedUrlsAbsolute; }
    }

    /* IRenderEnvironment */

    public IRenderingInputOutputContexts InputOutputContexts => _inputOutputContexts;

    /// <summary>
    /// Reads and writes the plug-in stored on the dispatcher's page, so setting it here changes the
    /// plug-in that every renderer using that page sees.
    /// </summary>
    public IRenderPlugIn PlugIn
    {
      get => _dispatcher.Page.PlugIn; set => _dispatcher.Page.PlugIn = value;
    }

    public RenderPage Page => _dispatcher.Page;
    public RenderEngine Engine => _dispatcher.Page.Engine;
    public RenderDispatcher Dispatcher => _dispatcher;

    public ILogTarget Log => _dispatcher.Page.Log;
    public WebPage WebPage => _dispatcher.Page.WebPage;
    public WebProject WebProject => _dispatcher.Page.WebProject;
    public TemplateProject TemplateProject => _dispatcher.Page.TemplateProject;

    public string Process(string textToProcess)
    {
      DoInitialize();
      return DoProcess(textToProcess);
    }
    
    
    protected abstract string DoProcess(string textToProcess);
    protected abstract void DoInitialize();
    
    
    private readonly RenderingContext _context;
    private readonly RenderDispatcher _dispatcher;
    /// <summary>
    /// Each instance starts with its own empty macro dictionary, and nothing in this class adds
    /// entries to it.
    /// </summary>
    private readonly StringStringDictionary _macros = new StringStringDictionary();
    private readonly IRenderingInputOutputContexts _inputOutputContexts;
  }
}
