/*
 * Carries the environments, project, GUI hooks and locator that a render run shares. Every member
 * is a nullable reference with a public setter except ShopContext, which only the WebProject
 * setter can change, so the shop context always matches the last project assigned.
 */
using System;
using Newtonsoft.Json;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using NorvoFen.RuntimeBusinessLogic.Gui;
using NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Locator;
using NorvoFen.RuntimeBusinessLogic.Persistance;
using NorvoFen.RuntimeBusinessLogic.Preview;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental;
using NorvoFen.RuntimeBusinessLogic.Rendering.Supplemental.FreewareVersionNotices;
using NorvoFen.RuntimeBusinessLogic.Shop.Infrastructure;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Engine;

public sealed class RenderEngineContext
{
    #region Code
    private WebProject? _webProject;

    public IGlobalFolderEnvironment? GlobalFolderEnvironment { get; set; }
    public ICachingEnvironment? CachingEnvironment { get; set; }
    public IPersistanceEnvironment? PersistanceEnvironment { get; set; }
    public IPreviewOutputWebServerEnvironment? PreviewOutputWebServerEnvironment { get; set; }
    [JsonIgnore]
    public WebProject? WebProject
    {
        get => _webProject;
        // Assigning null also clears ShopContext; assigning a project builds a fresh context from
        // it each time, even if the same project is set again.
        set
        {
            _webProject = value;
            ShopContext = _webProject?.CreateShopContext();
        }
    }
    public ShopContext? ShopContext { get; private set; }
    public LayoutAndVariantLocatorBase? LayoutAndVariantLocator { get; set; }
    public Action? ShopValidation { get; set; }
    public IRenderGui? Gui { get; set; }
    public IGuiServices? GuiServices { get; set; }
    public IFreewareVersionNoticeFetcher? FreewareVersionNotifyFetcher { get; set; }
    #endregion
}
