/*
 * Expands #text(...) macros with the value of the named text template from the current template
 * project. Each match is looked up by name, passed through a new RenderDispatcher and substituted
 * for the macro text. There are no fixed macros, so DoInitialize does nothing.
 */
using System;
using System.Text.RegularExpressions;
using ZetaLongPaths;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.AppHost;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Macros
{
    public class RenderTextMacros : RenderMacrosBase
    {
        private readonly IRuntimeBusinessLogicHost _host;
        /// <summary>
        /// The name may be anything except a single quote or a closing parenthesis, so it can
        /// contain spaces; for example #text('Footer note') looks up Footer note.
        /// </summary>
        private const string Searchpattern = @"#text\(\s*\'?([^'\)]+)\'?\s*\)";
        private readonly Regex _rx = new Regex(Searchpattern);

        public RenderTextMacros(IRuntimeBusinessLogicHost host, RenderDispatcher dispatcher, RenderingContext context, IRenderingInputOutputContexts inputOutputContexts)
            : base(dispatcher, context, inputOutputContexts)
        {
            _host = host;
        }

        /// <summary>
        /// Returns the same pattern the instance regex is built from.
        /// </summary>
        public static string SearchPattern
        {
            get { return Searchpattern; }
        }

        protected override string DoProcess(string textToProcess)
        {
            if (textToProcess.Contains("#text("))
            {
                Engine.Gui.CheckAsyncStopProcessing();

                MatchCollection matchCollection = _rx.Matches(textToProcess);
                foreach (Match match in matchCollection)
                {
                    var groupCollection =
                        ProducerStringHelper.GetEffectiveMatchGroups(match);
                    string templateName = groupCollection[1].Value;

                    NorvoFen.RuntimeBusinessLogic.Template.Core.Entities.TextTemplate textTemplate =
                        TemplateProject.TextTemplateManager.GetTextTemplate(templateName);
                    // The warning is logged only when a log is present; a null template is
                    // replaced by an empty string, so the macro text is removed.
                    if (EmptyHelper.IsNullOrEmpty(textTemplate) && Log != null)
                        Log.LogWarning(string.Format(Properties.Resources.Str_RenderTextMacros_CannotReplaceTextmacro, templateName, TemplateProject.Settings.Title, ZlpPathHelper.GetFileNameFromFilePath(Page.TemplateFileName)));
                    string replaceCode = textTemplate == null ? string.Empty : textTemplate.Value;
                    RenderDispatcher renderer =
                        new RenderDispatcher(_host, Dispatcher, Context, InputOutputContexts, ref replaceCode);

                    // Every identical occurrence is replaced at once, so repeated macros with the
                    // same name are resolved by their first match.
                    textToProcess = textToProcess.Replace(match.Value, replaceCode);
                }
            }

            return textToProcess;
        }

        protected override void DoInitialize()
        {
        }
    }
}
