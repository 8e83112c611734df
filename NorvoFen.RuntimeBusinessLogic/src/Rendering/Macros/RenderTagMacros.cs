/*
 * Replaces paired <zp:tag name="..."> and </zp:tag> markers with the start and end code of the
 * named tag template, leaving the enclosed text in place. DoProcess walks forward through the
 * closing tags and pairs each with the nearest opening tag before it. It substitutes the end code,
 * then the start code, and moves the search past the inserted end code, so nested pairs are
 * resolved innermost first. There are no fixed macros, so DoInitialize does nothing.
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
    public class RenderTagMacros : RenderMacrosBase
    {
        private readonly IRuntimeBusinessLogicHost _host;
        private const string Searchpattern = "<zp:tag\\s+name\\s*=\\s*\"([^\"]+)\"\\s*>";
        private readonly Regex _rx = new Regex(Searchpattern);

        public RenderTagMacros(IRuntimeBusinessLogicHost host, RenderDispatcher dispatcher, RenderingContext context, IRenderingInputOutputContexts inputOutputContexts)
            : base(dispatcher, context, inputOutputContexts)
        {
            _host = host;
        }

        protected override string DoProcess(string textToProcess)
        {
            if (textToProcess.Contains("<zp:tag"))
            {
                Engine.Gui.CheckAsyncStopProcessing();

                int indexEndTag;
                // The loop runs while a closing tag is found at or after index at a position above
                // zero; each pass sets index to just past the code that replaced that closing tag.
                for (int index = 0;
                     index < textToProcess.Length &&
                     (indexEndTag = textToProcess.IndexOf("</zp:tag>", index, StringComparison.Ordinal)) > 0;
                     index = indexEndTag + 1)
                {
                    // Only text before the closing tag is searched and its last opening tag is
                    // taken, which is the nearest one; a closing tag with no opening tag before it
                    // is left as is and skipped.
                    MatchCollection matchCollection = _rx.Matches(textToProcess.Substring(0, indexEndTag));
                    if (matchCollection.Count > 0)
                    {
                        Match match = matchCollection[matchCollection.Count - 1];
                        var groupCollection =
                            ProducerStringHelper.GetEffectiveMatchGroups(match);
                        string tagName = groupCollection[1].Value;

                        NorvoFen.RuntimeBusinessLogic.Template.Core.Entities.TagTemplate tagTemplate =
                            TemplateProject.TagTemplateManager.GetTagTemplateByName(tagName);
                        // A missing template is reported only when a log is present; either way
                        // both tags are then replaced by empty strings, so the markers vanish and
                        // the enclosed text stays.
                        if (EmptyHelper.IsNullOrEmpty(tagTemplate) && Log != null)
                            Log.LogWarning(string.Format(Properties.Resources.Str_RenderTagMacros_CannotReplaceTagmacro, tagName, TemplateProject.Settings.Title, ZlpPathHelper.GetFileNameFromFilePath(Page.TemplateFileName)));

                        string replaceStartCode = string.Empty;
                        string replaceEndCode = string.Empty;
                        if (!EmptyHelper.IsNullOrEmpty(tagTemplate))
                        {
                            replaceStartCode = tagTemplate.StartTagCode;
                            replaceEndCode = tagTemplate.EndTagCode;
                            RenderDispatcher renderer =
                                new RenderDispatcher(_host, Dispatcher, Context, InputOutputContexts, ref replaceStartCode);
                            renderer = new RenderDispatcher(_host, Dispatcher, Context, InputOutputContexts, ref replaceEndCode);
                        }

                        // The closing tag, nine characters long, is replaced first because it lies
                        // after the opening tag, so match.Index still points at the opening tag in
                        // the changed text.
                        textToProcess = textToProcess.Substring(0, indexEndTag) + replaceEndCode +
                                        textToProcess.Substring(indexEndTag + 9);

                        // Example for the index update below: an opening tag of 20 characters,
                        // start code of 5, end code of 6 and the closing tag at 100 put the end
                        // code at 85 to 90, so indexEndTag becomes 100 + 6 + 5 - 20 - 1 = 90 and
                        // the next pass starts at 91.
                        int indexStartMacro = match.Index;
                        string textBefore = textToProcess.Substring(0, indexStartMacro);
                        string textAfter = textToProcess.Substring(match.Index + match.Length);
                        textToProcess = textBefore + replaceStartCode + textAfter;
                        // Moves the search start to just past the inserted end code in the updated text.
                        indexEndTag += replaceEndCode.Length + replaceStartCode.Length - match.Length - 1;
                    }
                }
            }
            return textToProcess;
        }

        protected override void DoInitialize()
        {
        }
    }
}
