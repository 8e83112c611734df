/*
 * Replaces paired <zp:tag name="..."> ... </zp:tag> blocks with the start and end code of the
 * named tag template, keeping the content between them. DoProcess walks the text one closing tag
 * at a time and pairs each with the nearest opening tag before it, so nested blocks resolve
 * innermost first. Both codes are rendered through a new RenderDispatcher and then spliced in. A
 * name without a template is logged as a warning, and its tags are removed, leaving empty codes in
 * their place.
 */
using System.Text.RegularExpressions;
using System;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.Logging;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

// ReSharper disable once CheckNamespace

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Macros
{
    public class RenderTagMacros : RenderMacrosBase
    {
        #region Constants

        /// <summary>
        /// Group 1 is the tag name inside double quotes; the tag must close right after that
        /// attribute, optionally after whitespace.
        /// </summary>
        private const string Searchpattern = "<zp:tag\\s+name\\s*=\\s*\"([^\"]+)\"\\s*>";

        #endregion

        #region Fields

        private readonly Regex _rx = new Regex(Searchpattern);
        private readonly IRuntimeBusinessLogicHost _host;

        #endregion

        #region Construction

        public RenderTagMacros(IRuntimeBusinessLogicHost host, RenderDispatcher dispatcher, RenderingContext context, IRenderingInputOutputContexts inputOutputContexts)
            : base(dispatcher, context, inputOutputContexts)
        {
            _host = host;
        }

        #endregion

        #region RenderMacrosBase Members

        protected override string DoProcess(string textToProcess)
        {
            if (textToProcess.Contains("<zp:tag"))
            {
                Engine.Gui.CheckAsyncStopProcessing();
                {
                    int currentSearchIndex = 0;
                    while (currentSearchIndex < textToProcess.Length)
                    {
                        int closeIndex = textToProcess.IndexOf("</zp:tag>", currentSearchIndex, StringComparison.Ordinal);

                        // IndexOf returns -1 when no closing tag remains. A closing tag at
                        // position 0 also ends the loop, since no opening tag can precede it.
                        if (closeIndex <= 0)
                        {
                            break;
                        }

                        MatchCollection ms = _rx.Matches(textToProcess.Substring(0, closeIndex));
                        // When no opening tag precedes this closing tag, the closing tag stays in
                        // the text and the search moves past it.
                        if (ms.Count > 0)
                        {
                            Match m1 = ms[ms.Count - 1]; // get the nearest previous macro
                            var gs = ProducerStringHelper.GetEffectiveMatchGroups(m1);
                            string tagMacro = gs[1].Value;

                            TagTemplate tagmacroTemplate = TemplateProject.TagTemplateManager.GetTagTemplateByName(tagMacro);

                            if (EmptyHelper.IsNullOrEmpty(tagmacroTemplate) && Log != null)
                                Log.LogWarning(string.Format(Properties.Resources.Str_RenderTagMacros_CannotReplaceTagmacro, tagMacro, TemplateProject.Settings.Title, ZlpPathHelper.GetFileNameFromFilePath(Page.TemplateFileName)));

                            string replacementStart = string.Empty;
                            string replacementEnd = string.Empty;

                            if (!EmptyHelper.IsNullOrEmpty(tagmacroTemplate))
                            {
                                replacementStart = tagmacroTemplate.StartTagCode;
                                replacementEnd = tagmacroTemplate.EndTagCode;

                                new RenderDispatcher(_host, Dispatcher, Context, InputOutputContexts, ref replacementStart);
                                new RenderDispatcher(_host, Dispatcher, Context, InputOutputContexts, ref replacementEnd);
                            }

                            // The end code is spliced first because it lies after the opening tag,
                            // so m1.Index and m1.Length still point at the opening tag for the
                            // second splice.
                            textToProcess = textToProcess.Substring(0, closeIndex) // up to tag start 
                                            + replacementEnd // closing tag tail
                                            + textToProcess.Substring(closeIndex + "</zp:tag>".Length); // the rest after tag end

                            int i = m1.Index;
                            string frontPart = textToProcess.Substring(0, i);
                            string endPart = textToProcess.Substring(m1.Index + m1.Length);

                            textToProcess = frontPart + replacementStart + endPart;
                            // Moved so that the next search starts just past the inserted end code.
                            closeIndex += replacementEnd.Length + replacementStart.Length - m1.Length - 1;
                        }

                        // Example: with an opening tag of 20 characters, a start code of 5, an end
                        // code of 6 and closeIndex 100, the end code now spans 85 to 90.
                        // closeIndex becomes 100 + 6 + 5 - 20 - 1 = 90, and the next search begins
                        // at 91.
                        currentSearchIndex = closeIndex + 1;
                    }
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
