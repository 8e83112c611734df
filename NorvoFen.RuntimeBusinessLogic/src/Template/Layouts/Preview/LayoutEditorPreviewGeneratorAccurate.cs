/*
 * Renders a single page of a web project copy against a layout's template folder and writes the
 * result to the layout's preview output folder. Initialize picks the page, loads the template
 * project and rewires the copy so its only template link is a temporary primary one pointing at
 * the layout folder. CreatePreview then stores the layout's item definitions, calculates formulas
 * and runs the render engine for that one page. Caches are cleared when the project is rewired,
 * when it is released and before each render. The nested wrappers discard log output, rethrow
 * render exceptions and turn progress-text callbacks into cancellation checks on the caller's
 * Cancelable. Initialize must run before CreatePreview or the path properties, because they read
 * the page, layout and template project it sets.
 */
using System;
using System.Collections.Generic;
using NorvoFen.RuntimeBase.Collections;
using NorvoFen.RuntimeBase.Logging;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Rendering;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;
using RenderEngineParameterInfo = NorvoFen.RuntimeBusinessLogic.Rendering.Engine.RenderEngineParameterInfo;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.RuntimeBusinessLogic.Gui;
using NorvoFen.CommonInterfaces;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Data.Caching;
using ZetaLongPaths;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Preview
{
  public class LayoutEditorPreviewGeneratorAccurate
  {
    #region Fields

    readonly IRuntimeBusinessLogicHost _host;
    /// <summary>
    /// Only values above zero are looked up; zero or a negative ID goes straight to the fallbacks
    /// in detectPageToRender.
    /// </summary>
    readonly int _mainWindowSelectedPageID;

    readonly WebProject _webProject;
    Layout _layout;

    WebPage _pageToRender;
    Cancelable _progress;
    TemplateProject _templateProject;
    bool _wasInitialized;

    #endregion


    #region Construction

    public LayoutEditorPreviewGeneratorAccurate(IRuntimeBusinessLogicHost host, WebProject webProject, int mainWindowSelectedPageID)
    {
      _host = host;
      _mainWindowSelectedPageID = mainWindowSelectedPageID;
      // Later template-link and output-folder changes are made on the object returned here, not on
      // the web project that was passed in.
      _webProject = webProject.DeepCloneReadOnly();
    }

    #endregion


    #region Properties

    /// <summary>
    /// Output-flavor file path of the chosen page; _pageToRender is null until Initialize has run.
    /// </summary>
    public ZlpFileInfo PreviewFilePath
    {
      get
      {
        return _webProject.PageManager.GetAbsolutePageOutputFilePath(_pageToRender, _templateProject,
          new StoreInformation(OutputFlavor.Output));
      }
    }


    public ZlpDirectoryInfo PreviewBaseFolderPath
    {
      get
      {
        // Built from the page's own WebProject, not from the _webProject field.
        var flavorManager = new FlavorManager(_pageToRender.WebProject);

        ZlpDirectoryInfo result = flavorManager.GetOutputBaseFolderPath(new StoreInformation(OutputFlavor.Output));
        return result;
      }
    }
    #endregion

    #region Methods

    public void Initialize(Layout layout)
    {
      // Releases any earlier preview first, so calling Initialize again with another layout clears
      // caches before rewiring.
      Uninitialize();

      _layout = layout;
      _pageToRender = detectPageToRender();
      _templateProject = new TemplateProject(_host, _webProject.TemplateProjectsManager);
      // This template project is replaced later inside pushWebProjectForPreviewRendering, which
      // loads it again from the layout's configuration file.
      _templateProject.Load(new ZlpFileOrDirectoryInfo(_layout.BaseFolderPath));

      pushWebProjectForPreviewRendering();
      _wasInitialized = true;
    }


    /// <summary>
    /// Tries three sources in turn: the main window's page ID if above zero, then the page with
    /// object ID "layout_preview_page", then the first global page of the first project folder,
    /// counting inactive and hidden pages. If all three give null, an exception names the object
    /// ID. For example, ID 0 with no such object page gives the first global page.
    /// </summary>
    WebPage detectPageToRender()
    {
      WebPage result = _mainWindowSelectedPageID > 0
        ? _webProject.PageManager.GetPageByID(_mainWindowSelectedPageID, DataCacheUsage.UseCacheForReading)
        : null;
      if (result == null)
      {
        result = _webProject.PageManager.GetPageByObjectIDLazy("layout_preview_page");

        if (result == null)
        {
          result = _webProject.PageManager.GetFirstGlobalPage(
            _webProject.PageManager.GetFirstProjectFolder(PageActiveMode.All,
              PageVisibleMode.All), PageActiveMode.All,
            PageVisibleMode.All);

          if (result == null)
          {
            throw new Exception(
              string.Format(NorvoFen.RuntimeBusinessLogic.Properties.Resources
                .LayoutEditorPreviewGeneratorAccurate_Initialize_NoPageFound, "layout_preview_page"));
          }
        }
      }

      return result;
    }


    public void Uninitialize()
    {
      // Does nothing unless Initialize completed, so calling it twice or before Initialize is
      // harmless.
      if (_wasInitialized)
      {
        PopWebProjectForPreviewRendering();

        _wasInitialized = false;
      }
    }


    public void CreatePreview(Cancelable progress)
    {
      // Stored so that progress callbacks from the render engine can check it through
      // safeCallProgressAction.
      _progress = progress;

      run();
    }

    void safeCallProgressAction()
    {
      // Every progress-text update from RenderGuiWrapper passes through this call, and it is the
      // only way the render reaches the caller's Cancelable.
      CancelHelper.CheckThrowCancel(_progress, null);
    }

    void run()
    {
      // Clears cached project and template data so the render reads the layout's current state.
      clearCaches();

      _layout.UserItemDefinitions.Store();
      _layout.ApplyChangesToUserItemDefinitions();
      _layout.CalculateFormulas();
      // Stored again after the changes are applied and the formulas are calculated, so the stored
      // definitions include the calculated values.
      _layout.UserItemDefinitions.Store();

      // Restricts the render to the one preview page, with RSS generation turned off.
      var parameter = new RenderEngineParameterInfo(_webProject, new StoreInformation(OutputFlavor.Output), false)
      {
        GenerateRssIfApplicable = false,
        ForceRssGeneration = false,
        PageIDs = new UniqueIntCollection() { _pageToRender.ID },
      };

      // The manager is disposed as soon as it has produced the jobs for copying all template
      // assets.
      using (var ifoManager = new RenderFileOperationManager(_webProject, new StoreInformation(OutputFlavor.Output)))
      {
        parameter.JobsToCopy.AddRange(ifoManager.GenerateTodoJobCopyAllTemplateAssets());
      }

      var gui = new RenderGuiWrapper(this);
      var guiServices = new GuiServicesWrapper(new ExceptionHandlerWrapper());

      // These are process-wide settings. The finally block below resets them even when Process
      // throws.
      GuiAbstractor.Current.Services = guiServices;
      GuiAbstractor.Current.LogTarget = gui;

      try
      {
        var renderEngine = new RenderEngine(_host, _webProject, gui, guiServices);
        renderEngine.Process(parameter);
      }
      finally
      {
        GuiAbstractor.Current.Services = null;
        GuiAbstractor.Current.LogTarget = null;
      }
    }


    /// <summary>
    /// Removes each existing template link, clearing its in-memory cache and closing its template
    /// project. It then adds one temporary primary link to the layout folder, without shared
    /// assets, and points the project's output at the layout's preview folder.
    /// </summary>
    void pushWebProjectForPreviewRendering()
    {
      var existingLinks = _webProject.SettingsTemplateLink.TemplateLinks;
      if (existingLinks != null)
      {
        foreach (var existingLink in existingLinks)
        {
          TemplateProject linkedTemplateProjectToClose = existingLink.GetTemplateProject();
          existingLink.ClearInMemoryCache();

          _webProject.SettingsTemplateLink.RemoveTemplateLink(existingLink);
          linkedTemplateProjectToClose.Close();
        }
      }

      var newTemplateLink = _webProject.TemplateProjectsManager.CreateNewTemplateLinkInstance(_webProject);
      newTemplateLink.IsPrimary = true;
      // The link gets an empty output base folder; the output folder is set on the project
      // settings below.
      newTemplateLink.RawOutputBaseFolder = string.Empty;
      newTemplateLink.RawTemplateFolder = _layout.BaseFolderPath.FullName;
      newTemplateLink.SymbolicName = "temporary";
      newTemplateLink.UseSharedAssetFiles = false;
      newTemplateLink.ClearInMemoryCache();

      _webProject.SettingsTemplateLink.AddTemplateLink(newTemplateLink);
      _webProject.SettingsOutput.SetOutputBaseFolder(_layout.PreviewOutputRootFolderPath);

      _templateProject = new TemplateProject(_host, _webProject.TemplateProjectsManager);
      // The template project is loaded from the configuration file inside the layout folder. This
      // replaces the one loaded in Initialize.
      _templateProject.Load(
        new ZlpFileOrDirectoryInfo(ZlpPathHelper.Combine(_layout.BaseFolderPath.FullName,
          TemplateProjectSettings.GetFixConfigurationFileName(_layout.BaseFolderPath))));

      clearCaches();
    }


    /// <summary>
    /// Each target is null-checked on its own, so this works before Initialize has set
    /// _templateProject. It clears the host's application cache, the web project cache, the
    /// templates manager cache and the template project cache.
    /// </summary>
    void clearCaches()
    {
      if (_host != null)
      {
        _host.AppCacheManager.ClearAll();
      }

      if (_webProject != null)
      {
        ((IActivatableCache)_webProject).ClearCache();
        IActivatableCache templatesManager = _webProject.TemplateProjectsManager;
        templatesManager?.ClearCache();
      }

      if (_templateProject != null)
      {
        ((IActivatableCache)_templateProject).ClearCache();
      }
    }


    /// <summary>
    /// Only clears caches; the temporary template link and output folder stay on the project copy.
    /// </summary>
    public void PopWebProjectForPreviewRendering()
    {
      clearCaches();
    }

    #endregion

    #region Nested Classes

    /// <summary>
    /// Rethrows every exception it is shown, so render engine errors leave CreatePreview instead of
    /// being displayed.
    /// </summary>
    class ExceptionHandlerWrapper : IExceptionHandler
    {
      #region IExceptionHandler Members

      void IExceptionHandler.ShowException(Exception exception)
      {
        throw exception;
      }

      #endregion
    }


    class GuiServicesWrapper : IGuiServices
    {
      readonly IExceptionHandler _exceptionHandler;

      public GuiServicesWrapper(IExceptionHandler exceptionHandler)
      {
        _exceptionHandler = exceptionHandler;
      }

      #region IGuiServices Members

      IExceptionHandler IGuiServices.ExceptionHandler => _exceptionHandler;

      /// <summary>
      /// Intentionally empty; cancellation is checked through the progress-text callbacks instead.
      /// </summary>
      void IGuiServices.CheckAsyncStopProcessing()
      {
      }

      #endregion
    }


    /// <summary>
    /// Swallows all log output and page counting; only the two progress-text methods do anything,
    /// and they forward to the owner's cancellation check.
    /// </summary>
    class RenderGuiWrapper : IRenderGui
    {
      readonly LayoutEditorPreviewGeneratorAccurate _owner;

      public RenderGuiWrapper(LayoutEditorPreviewGeneratorAccurate owner)
      {
        _owner = owner;
      }

      #region IRenderGui Members

      #region ILogTarget Members

      void ILogTargetSimple.Log(string text)
      {
      }

      void ILogTargetSimple.LogError(string text)
      {
      }

      void ILogTargetSimple.LogWarning(string text)
      {
      }


      void ILogTarget.Log(LogLevel level, string text)
      {
      }

      void ILogTarget.LogError(LogLevel level, string text)
      {
      }

      void ILogTarget.LogWarning(LogLevel level, string text)
      {
      }

      void ILogTarget.WriteLogToFile()
      {
      }

      bool ILogTarget.AutoBreak
      {
        set { }
      }

      #endregion

      #region IProgressLogTarget Members

      void IProgressLogTarget.CheckAsyncStopProcessing()
      {
      }

      void IProgressLogTarget.SetProgressText(string text)
      {
        // The text is ignored; the call serves only as a point where cancellation can throw.
        _owner.safeCallProgressAction();
      }

      void IProgressLogTarget.SetCompleteProgressText(string text)
      {
        _owner.safeCallProgressAction();
      }


      IProgressLogTargetUser IProgressLogTarget.User
      {
        // No progress user is supplied, and any value that is set is discarded.
        get { return null; }
        set { }
      }

      #endregion

      /// <summary>
      /// Page counts and increments are ignored because there is no progress display.
      /// </summary>
      int IRenderGui.PageCount
      {
        set { }
      }

      void IRenderGui.IncPage() { }

      // Nothing to cancel from here and no upload to report: the preview is only rendered.
      Cancelable IRenderGui.Cancelable => null;

      void IRenderGui.NotifyUploaded(long fileSize, TimeSpan duration) { }

      #endregion
    }

    #endregion
  }
}
