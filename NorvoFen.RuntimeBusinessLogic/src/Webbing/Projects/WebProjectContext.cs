/*
 * Bundles the environment services a web project works with and derives helpers from them.
 * Extension methods build a folder-scope search context and a template content reader from a
 * context and a project, copy a context, and swap its layout locator. Options carry a flag that
 * can be saved and restored through an internal stack. The guard type pushes on construction and
 * pops on disposal, so a temporary change is undone when a using block ends.
 */
using System;
using System.Collections.Generic;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Scopes;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Articles.Downloading;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Locator;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Reading;
using NorvoFen.RuntimeBusinessLogic.Persistance;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Preview;
using NorvoFen.RuntimeBusinessLogic.Template;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects
{


public sealed class WebProjectContext
{
  public IPreviewOutputWebServerEnvironment PreviewOutputWebServerEnvironment {
    get;
    set;
  }
  public ICachingEnvironment CachingEnvironment {
    get;
    set;
  }
  public IPersistanceEnvironment PersistanceEnvironment {
    get;
    set;
  }
  public IGlobalFolderEnvironment GlobalFolderEnvironment {
    get;
    set;
  }
  public IWebEnvironment WebEnvironment {
    get;
    set;
  }
  public IWebNotificationEnvironment WebNotificationEnvironment {
    get;
    set;
  }
  public LayoutAndVariantLocatorBase LayoutAndVariantLocator {
    get;
    set;
  }
  public IWebFontsProvider WebFontsProvider {
    get;
    set;
  }
  public ISingleWidgetDownloadProcessImplementer WidgetDownloader {
    get;
    set;
  }
  /// <summary>
  /// Each context starts with its own options object; Clone below shares that object instead of
  /// copying it.
  /// </summary>
  public WebProjectContextOptions Options { get; set; } = new();
}


public static class WebProjectContextExtensions
{
  /// <summary>
  /// Unlike GetFolderScopeSearchContext, this reads WidgetDownloader without a null check, so
  /// context must not be null here.
  /// </summary>
  public static ScopedTemplateContentReadController GetContentProvider(this WebProjectContext context, WebProject webProject)
  {
    return
      new ScopedTemplateContentReadController
      (
        context.GetFolderScopeSearchContext(webProject),
        context.WidgetDownloader
      );
  }

  /// <summary>
  /// Tolerates a null context, which yields null services, but webProject must be non-null because
  /// its layout settings are read to look up the layout and variant by folder name.
  /// </summary>
  public static FolderScopeSearchContext GetFolderScopeSearchContext(this WebProjectContext context, WebProject webProject)
  {
    return
      new FolderScopeSearchContext
      (
        context?.GlobalFolderEnvironment,
        context?.CachingEnvironment,
        context?.PersistanceEnvironment,
        webProject,
        context?.LayoutAndVariantLocator?.GetLayoutByFolderName(webProject.SettingsLayout.LayoutFolderName),
        context?.LayoutAndVariantLocator?.GetVariantByFolderName(webProject.SettingsLayout.LayoutFolderName, webProject.SettingsLayout.VariantFolderName)
      );
  }

  /// <summary>
  /// Copies references only, so the clone shares every service and the same Options instance;
  /// pushing or popping options on one is seen by the other. A null context gives a context whose
  /// members, including Options, are all null.
  /// </summary>
  public static WebProjectContext Clone(this WebProjectContext context)
  {
    return
      new WebProjectContext
      {
        CachingEnvironment           = context?.CachingEnvironment,
        PersistanceEnvironment       = context?.PersistanceEnvironment,
        GlobalFolderEnvironment      = context?.GlobalFolderEnvironment,
        LayoutAndVariantLocator      = context?.LayoutAndVariantLocator,
        PreviewOutputWebServerEnvironment = context?.PreviewOutputWebServerEnvironment,
        WebEnvironment                    = context?.WebEnvironment,
        WebNotificationEnvironment        = context?.WebNotificationEnvironment,

        // this is just a helper interface. We can use same instance
        WebFontsProvider             = context?.WebFontsProvider,

        Options                      = context?.Options,
        WidgetDownloader             = context?.WidgetDownloader
      };
  }

  /// <summary>
  /// Returns the same context for chaining; a null context passes through unchanged.
  /// </summary>
  public static WebProjectContext SetLayoutAndVariantLocator(this WebProjectContext context, LayoutAndVariantLocatorBase locatorBase)
  {
    if(context!=null)
    {
      context.LayoutAndVariantLocator = locatorBase;
    }
    return context;
  }

}


public sealed class WebProjectContextOptions
{
	public bool AllowFallbackToDefaultTemplate { get; set; }
  internal Stack<WebProjectContextOptions> Stack { get; } = new();
}


public static class WebProjectContextOptionsExtensions
{
  public static void Push(
    this WebProjectContextOptions me
  )
  {
    me.Stack.Push(me.Clone());
  }

  /// <summary>
  /// Restores the most recent snapshot; popping with nothing pushed does nothing.
  /// </summary>
  public static void Pop(
    this WebProjectContextOptions me
  )
  {
    if(me.Stack.Count>0)
    {
      var old = me.Stack.Pop();
      me.CopyFrom(old);
    }
  }

  private static void CopyFrom(
    this WebProjectContextOptions me,
    WebProjectContextOptions other
  )
  {
    me.AllowFallbackToDefaultTemplate
      = other.AllowFallbackToDefaultTemplate;
  }
  /// <summary>
  /// The copy gets a fresh empty stack, so snapshots never carry their own history.
  /// </summary>
  private static WebProjectContextOptions Clone(
    this WebProjectContextOptions me
  )
  {
    var result = new WebProjectContextOptions();
    result.CopyFrom(me);
    return result;
  }
}


public sealed class WebProjectContextOptionsGuard
  : IDisposable
{
  private readonly WebProjectContextOptions _options;

  public WebProjectContextOptionsGuard(WebProjectContextOptions options)
  {
    _options = options;
    _options?.Push();
  }

  /// <summary>
  /// Ensures Pop runs at most once even if both Dispose and the finalizer reach doDispose.
  /// </summary>
  private bool _disposedValue;

  private void doDispose()
  {
    if (!_disposedValue)
    {
      _options?.Pop();
      _disposedValue = true;
    }
  }

  /// <summary>
  /// If the guard is never disposed, the finalizer still pops, at an unpredictable later time.
  /// </summary>
  ~WebProjectContextOptionsGuard() => doDispose();

  void IDisposable.Dispose()
  {
    doDispose();
    GC.SuppressFinalize(this);
  }
}


}
