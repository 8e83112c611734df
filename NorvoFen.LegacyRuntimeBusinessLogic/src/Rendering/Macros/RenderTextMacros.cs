/*
 * Expands #text(name) macros into the value of the text template with that name from the current
 * template project. Each occurrence's content passes by reference through a new RenderDispatcher,
 * and the result, not the raw template value, is inserted. An unknown name logs a warning when a
 * log exists and yields empty text.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.Logging;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

// ReSharper disable once CheckNamespace

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Macros
{
    public class RenderTextMacros : RenderMacrosBase
    {
        #region Constants

        /// <summary>
        /// The name is everything up to the first quote or closing parenthesis, so it may hold
        /// spaces, and spaces before ')' become part of it.
        /// </summary>
        private const string Searchpattern = @"#text\(\s*\'?([^'\)]+)\'?\s*\)";

        #endregion

        #region Fields

        private readonly Regex _rx = new Regex(Searchpattern);
        private readonly IRuntimeBusinessLogicHost _host;

        #endregion

        #region Construction

        public RenderTextMacros(IRuntimeBusinessLogicHost host, RenderDispatcher dispatcher, RenderingContext context, IRenderingInputOutputContexts inputOutputContexts)
            : base(dispatcher, context, inputOutputContexts)
        {
            _host = host;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the same pattern string that the private regex uses.
        /// </summary>
        public static string SearchPattern
        {
            get { return Searchpattern; }
        }

        #endregion

        #region RenderMacrosBase Members

        protected override string DoProcess(string textToProcess)
        {
            if (textToProcess.Contains("#text("))
            {
                Engine.Gui.CheckAsyncStopProcessing();
                MatchCollection ms = _rx.Matches(textToProcess);
                foreach (Match m in ms)
                {
                    List<Group> gs = ProducerStringHelper.GetEffectiveMatchGroups(m);
                    string textMacro = gs[1].Value;

                    TextTemplate tm = TemplateProject.TextTemplateManager.GetTextTemplate(textMacro);
                    if (EmptyHelper.IsNullOrEmpty(tm) && Log != null)
                        Log.LogWarning(string.Format(Properties.Resources.Str_RenderTextMacros_CannotReplaceTextmacro, textMacro, TemplateProject.Settings.Title, ZlpPathHelper.GetFileNameFromFilePath(Page.TemplateFileName)));

                    string content = tm == null ? string.Empty : tm.Value;

                    new RenderDispatcher(_host, Dispatcher, Context, InputOutputContexts, ref content);

                    // Replace swaps every occurrence of the matched text at once, so repeated
                    // identical macros are handled on their first match.
                    textToProcess = textToProcess.Replace(m.Value, content);
                }
            }
            return textToProcess;
        }

        protected override void DoInitialize()
        {
        }

        #endregion
    }
}
