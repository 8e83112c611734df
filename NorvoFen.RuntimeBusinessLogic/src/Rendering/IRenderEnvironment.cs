/*
 * Exposes the state available while rendering: a settable render plug-in, the render page, engine
 * and dispatcher, a log target, and the web page, web project and template project.
 */
#region using

using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Rendering
    {
    public interface IRenderEnvironment
        {
        IRenderPlugIn PlugIn { get; set; }

        RenderPage Page { get; }

        RenderEngine Engine { get; }

        RenderDispatcher Dispatcher { get; }

        ILogTarget Log { get; }

        WebPage WebPage { get; }

        WebProject WebProject { get; }

        TemplateProject TemplateProject { get; }
        }
    }
