/*
 * Gives rendering code one place to reach the current render page, engine, dispatcher, log, web
 * page, web project and template project; the plug-in is the only member with a setter.
 */
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering
{
    public interface IRenderEnvironment
    {
        IRenderPlugIn PlugIn { get; set; }
        RenderPage Page { get; }        
        RenderEngine Engine { get; }        
        RenderDispatcher Dispatcher { get; }        
        ILogTarget Log { get; }        
        WebPage WebPage {get;}
        WebProject WebProject{get;}
        TemplateProject TemplateProject { get; }
    }
}
