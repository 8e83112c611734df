/*
 * Exposes helpers to scripts run during rendering, under the script name Library. They cover text
 * encoding, path joining, nested rendering of markup, logging, macro expansion, raising errors,
 * sleeping and checking for a stop request. Members marked ProducerScripting are the ones offered
 * to scripts. Nested rendering goes back through the shared IRenderEnvironment, whose current
 * plug-in RenderText swaps for its own interpreter while it runs. With a non-empty
 * RenderingContext, nested rendering goes through the environment's dispatcher with that context;
 * otherwise it starts from the environment's page.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.Gui;
using NorvoFen.RuntimeBusinessLogic.Code.Scripting;
using NorvoFen.RuntimeBusinessLogic.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using Ralvenor.EnterpriseLibrary.Common.IO;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering
{
    [ComVisible(true)]
    public class RenderInterpreterLibrary: IScriptObject
    {
        private readonly IRenderEnvironment environment;
        private RenderingContext context;

        /// <summary>
        /// Used when the script runs inside a dispatch that has a rendering context, which
        /// RenderText then renders against.
        /// </summary>
        public RenderInterpreterLibrary(IRenderEnvironment environment, RenderingContext context) {
            this.environment = environment;
            this.context = context;
        }//RenderInterpreterLibrary

        public RenderInterpreterLibrary(IRenderEnvironment environment) {
            this.environment = environment;
        }//RenderInterpreterLibrary

        [ProducerScripting]
        public VersioningVersion VersioningVersion {
            get { return environment.Engine.VersioningVersion; }
        }//VersioningVersion
        [ProducerScripting]
        public string StripHtmlTags(string text, string tags) {
            // The tags argument is a single string split on spaces and semicolons, so "b i;span"
            // names the three tags b, i and span.
            return ProducerStringHelper.StripHtmlTags(text, tags.Split(new char[] { ' ', ';' }));
        }//StripHtmlTags
        [ProducerScripting]
        public string HtmlEncode(string text) {
            return PathHelper.HtmlEncode(text);
        }//HtmlEncode
        [ProducerScripting]
        public string HtmlDecode(string text) {
            return PathHelper.HtmlDecode(text);
        }//HtmlDecode
        [ProducerScripting]
        public string UrlEncode(string text, PathHelper.UrlEncoding flags) {
            // Flags arrive as the enum value itself, and encoding uses the system default code
            // page.
            return ProducerPathHelper.UrlEncode(text, flags, Encoding.Default);
        }//UrlEncode
        [ProducerScripting]
        public string UrlEncode2(string text, string flags) {
            // Same as UrlEncode but takes the flag names as text, matched case-insensitively.
            // Enum.Parse also accepts a comma-separated list of names and combines them, and
            // throws ArgumentException for an unknown name.
            return ProducerPathHelper.UrlEncode(text, (PathHelper.UrlEncoding) Enum.Parse(typeof(PathHelper.UrlEncoding), flags, true), Encoding.Default);
        }//UrlEncode2
        [ProducerScripting]
        public string UrlDecode(string text) {
            return PathHelper.UrlDecode(text);
        }//UrlDecode

        [ProducerScripting]
        public string CombinePath(string one, string two) {
            return PathHelper.Combine(one, two);
        }//CombinePath
        [ProducerScripting]
        public string CombinePathV(string one, string two) {
            return PathHelper.CombineVirtual(one, two);
        }//CombinePathV

        [ProducerScripting]
        public string RenderText(string text) {
            // Disallow nested plugins over here.
            IRenderPlugIn oldPlugIn = this.environment.PlugIn;
            // A fresh interpreter for this project becomes the environment's plug-in for the
            // nested render. The previous plug-in is held in oldPlugIn so it can be put back.
            RenderInterpreter renderer = new RenderInterpreter(this.environment.WebProject);
            this.environment.PlugIn = renderer;

            try {
                // RenderDispatcher does its work in its constructor and hands the rendered result
                // back through the ref text argument; the instance itself is discarded.
                if (this.HasRenderingContext) {
                    new RenderDispatcher(this.environment.Dispatcher, this.context, ref text);
                } else {
                    new RenderDispatcher(this.environment.Page, ref text);
                }//if
            } finally {
                // Restoring in finally puts the outer plug-in back even when the nested render
                // throws.
                this.environment.PlugIn = oldPlugIn;
            }//try

            this.environment.PlugIn = oldPlugIn;
            return text;
        }//RenderText

        [ProducerScripting]
        public string RenderPageItem(int pageItemID) {
            // Markup for a one-cell area grid. string.Format puts the grid template name into {0}
            // and the page item ID into {1}, and the block is then rendered like any other
            // template text.
            string grid = @"<zp:grid type=""area"">
					<zp:param name=""area-name"" value=""__internal__RenderPageItem"" />
					<zp:param name=""orderposition"" value=""0"" />
					<zp:param name=""rows"" value=""1"" />
					<zp:param name=""cols"" value=""1"" />
					<zp:param name=""grid-template"" value=""{0}"" />
					<zp:param name=""page-item-id"" value=""{1}"" />
					<zp:param name=""valid-articlestyle"" value=""*"" />
				</zp:grid>";
            const string gridTemplateRef = @"Standard"; // Really; forget about configuration until needed.
            // For page item 42, this yields a grid whose grid-template is Standard and whose
            // page-item-id is 42.
            string newGrid = string.Format(grid, gridTemplateRef, pageItemID);
            return RenderText(newGrid);
        }//RenderPageItem

        /// <summary>
        /// Each of the three log methods casts the environment's log target to ILogTargetSimple, so
        /// a target without that interface throws InvalidCastException.
        /// </summary>
        [ProducerScripting]
        public void Log(string text) {
            ((ILogTargetSimple) this.environment.Log).Log(text);
        }//Log
        [ProducerScripting]
        public void LogWarning(string text) {
            ((ILogTargetSimple) this.environment.Log).LogWarning(text);
        }//LogWarning
        [ProducerScripting]
        public void LogError(string text) {
            ((ILogTargetSimple) this.environment.Log).LogError(text);
        }//LogError
        [ProducerScripting]
        public string ExpandDollarMacros(string text) {
            return this.environment.WebProject.CompletePaths(text);
        }//ExpandDollarMacros
        [ProducerScripting]
        public void ThrowException(string message) {
            // Lets a script abort the current render by raising an ApplicationException that
            // carries its message.
            throw new ApplicationException(message);
        }//ThrowException
        [ProducerScripting]
        public void Sleep(int milliseconds) {
            // Blocks the thread that called in from the script for the given number of
            // milliseconds.
            System.Threading.Thread.Sleep(milliseconds);
        }//Sleep
        [ProducerScripting]
        public void CheckAsyncStopProcessing() {
            // Passes the check to the GUI services, so a long-running script can respond to a stop
            // request; what a stop does is up to those services.
            GuiAbstractor.Current.Services.CheckAsyncStopProcessing();
        }//CheckAsyncStopProcessing

        /// <summary>
        /// Decides which dispatch path RenderText takes: true only when the context given to the
        /// constructor is not empty.
        /// </summary>
        private bool HasRenderingContext {
            get { return !context.IsEmpty; }
        }//HasRenderingContext

        #region IScriptObject Members

        /// <summary>
        /// Scripts reach this object by this name, and the alternative name is the same.
        /// </summary>
        public string NameForScript
        {
            get { return "Library"; }
        }//NameForScript

        public string AlternativeNameForScript
        {
            get { return this.NameForScript; }
        }//AlternativeNameForScript
        

        #endregion

    }//class
}//ns
