/*
 * Exposes helper functions to scripts under the name "Library": HTML and URL encoding, tag
 * stripping, path combining, logging, macro expansion and rendering through the render
 * environment. RenderText temporarily swaps the environment's plug-in for a new RenderInterpreter,
 * runs a RenderDispatcher over the text and restores the previous plug-in. RenderPageItem and
 * RenderPageItemByObjectID build area grid markup and pass it through RenderText. Whether the
 * dispatcher gets a rendering context or only the page depends on the context given at
 * construction.
 */
using System;
using System.Text;
using Zeta.EnterpriseLibrary.Common.IO;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.Gui;
using NorvoFen.RuntimeBusinessLogic.Code.Scripting;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.PageItems;
using ILogTargetSimple = NorvoFen.RuntimeBusinessLogic.Code.Sys.ILogTargetSimple;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core
{
    [System.Runtime.InteropServices.ComVisible(true)]
    public class RenderInterpreterLibrary : IScriptObject
    {
        private readonly IRenderEnvironment _environment;
        private RenderingContext _context;


        public RenderInterpreterLibrary(IRenderEnvironment environment, RenderingContext context)
        {
            _environment = environment;
            _context = context;
        }

        public RenderInterpreterLibrary(IRenderEnvironment environment)
        {
            _environment = environment;
        }


        /// <summary>
        /// Decides in RenderText whether the dispatcher is built from the environment's dispatcher
        /// and this context or from the page alone.
        /// </summary>
        private bool hasRenderingContext
        {
            get { return !_context.IsEmpty; }
        }

        [ProducerScripting]
        public VersioningVersion VersioningVersion
        {
            get { return _environment.Engine.VersioningVersion; }
        }

        [ProducerScripting]
        public string StripAllHtmlTags(string text)
        {
            return ProducerStringHelper.StripHtmlTags(text);
        }

        [ProducerScripting]
        public string StripHtmlTags(string text, string tags)
        {
            // Tag names are split on semicolons and spaces, so "b;i" and "b i" both name the tags
            // b and i.
            return ProducerStringHelper.StripHtmlTags(text, tags.Split(';', ' '));
        }

        [ProducerScripting]
        public string HtmlEncode(string text)
        {
            return PathHelper.HtmlEncode(text);
        }

        [ProducerScripting]
        public string HtmlDecode(string text)
        {
            return PathHelper.HtmlDecode(text);
        }

        [ProducerScripting]
        public string UrlEncode(string text, PathHelper.UrlEncoding flags)
        {
            // Encodes with the platform default encoding.
            return ProducerPathHelper.UrlEncode(text, flags, Encoding.Default);
        }


        [ProducerScripting]
        public string UrlEncode2(string text, string flags)
        {
            // Takes the flags as text, parsed case-insensitively into PathHelper.UrlEncoding;
            // Enum.Parse accepts comma-separated names and combines them, and throws for an
            // unknown name.
            return ProducerPathHelper.UrlEncode(text, (PathHelper.UrlEncoding) Enum.Parse(typeof (PathHelper.UrlEncoding),
                                       flags, true),
                                   Encoding.Default);
        }

        [ProducerScripting]
        public string UrlDecode(string text)
        {
            return PathHelper.UrlDecode(text);
        }

        [ProducerScripting]
        public string CombinePath(string one, string two)
        {
            return PathHelper.Combine(one, two);
        }

        [ProducerScripting]
        public string CombinePathV(string one, string two)
        {
            return PathHelper.CombineVirtual(one, two);
        }

        [ProducerScripting]
        public string RenderText(string text)
        {
            // The prior plug-in is saved so it can be restored after this render, including for
            // nested calls.
            IRenderPlugIn priorPlugIn = _environment.PlugIn;
            RenderInterpreter plugIn = new RenderInterpreter(_environment.WebProject);
            _environment.PlugIn = plugIn;
            try
            {
                if (hasRenderingContext)
                {
                    // The rendered result comes back through the ref text argument; the dispatcher
                    // object itself is not kept.
                    new RenderDispatcher(_environment.Dispatcher, _context, ref text);
                }
                else
                {
                    new RenderDispatcher(_environment.Page, ref text);
                }
            }
            finally
            {
                // Restoring in finally puts the previous plug-in back even when rendering throws.
                _environment.PlugIn = priorPlugIn;
            }
            _environment.PlugIn = priorPlugIn;
            return text;
        }

        [ProducerScripting]
        public string RenderPageItemByObjectID(string pageItemObjectID)
        {
            if (string.IsNullOrEmpty(pageItemObjectID))
                return null;
            // Reduces the argument to its object ID for the Article type; when no page item is
            // found, ID 0 is passed on to RenderPageItem.
            string pageItemObjectIDOnly = WebHelper.ExtractObjectIDString(pageItemObjectID, ObjectType.Article);
            WebPageItem pageItem = _environment.WebProject.PageItemManager.GetPageItemByObjectID(pageItemObjectIDOnly, this._environment.VersioningVersion);
            return this.RenderPageItem(pageItem == null ? 0 : pageItem.ID);
        }

        protected string IntelligentGetAttributeValue(string name)
        {
            if (this._environment.WebPage == null)
            {
                return this._environment.WebProject.AttributeManager.GetGlobalAttribute(name);
            }
            return _environment.WebPage.GetInheritedAttributeValue(name);
        }

        [ProducerScripting]
        public string RenderPageItem(int pageItemID)
        {
            // The template name comes from the page's inherited attribute, or the global attribute
            // when there is no page; an empty value falls back to "Standard".
            string templateName = this.IntelligentGetAttributeValue("renderpageitem_dummy_areagrid_template_name");
            if (string.IsNullOrEmpty(templateName))
            {
                templateName = "Standard";
            }
            // Builds a one-row, one-column area grid limited to this page item and accepting any
            // article style, so the item is rendered through the normal grid path.
            string areaGridMarkup = string.Format(@"<zp:grid type=""area"">
					    <zp:param name=""area-name"" value=""__internal__RenderPageItem"" />
					    <zp:param name=""orderposition"" value=""0"" />
					    <zp:param name=""rows"" value=""1"" />
					    <zp:param name=""cols"" value=""1"" />
					    <zp:param name=""grid-template"" value=""{0}"" />
					    <zp:param name=""page-item-id"" value=""{1}"" />
					    <zp:param name=""valid-articlestyle"" value=""*"" />
				    </zp:grid>", templateName, pageItemID);
            return this.RenderText(areaGridMarkup);
        }

        [ProducerScripting]
        public void Log(string text)
        {
            ((ILogTargetSimple)_environment.Log).Log(text);
        }

        [ProducerScripting]
        public void LogWarning(string text)
        {
            ((ILogTargetSimple)_environment.Log).LogWarning(text);
        }

        [ProducerScripting]
        public void LogError(string text)
        {
            ((ILogTargetSimple)_environment.Log).LogError(text);
        }

        [ProducerScripting]
        public string ExpandDollarMacros(string text)
        {
            // Delegates to the project's CompletePaths.
            return _environment.WebProject.CompletePaths(text);
        }

        [ProducerScripting]
        public void ThrowException(string message)
        {
            // Lets a script abort with an ApplicationException that carries its message.
            throw new ApplicationException(message);
        }

        [ProducerScripting]
        public void Sleep(int milliseconds)
        {
            // Blocks the calling thread for the given milliseconds.
            System.Threading.Thread.Sleep(milliseconds);
        }

        [ProducerScripting]
        public void CheckAsyncStopProcessing()
        {
            GuiAbstractor.Current.Services.CheckAsyncStopProcessing();
        }

        #region IScriptObject Members

        /// <summary>
        /// Scripts reach this object as "Library"; the alternative name is the same.
        /// </summary>
        public string NameForScript
        {
            get { return "Library"; }
        }

        public string AlternativeNameForScript
        {
            get { return this.NameForScript; }
        }

        #endregion
    }
}
