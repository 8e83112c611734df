/*
 * Expands #page(...) macros in template text with values taken from the page being rendered.
 * DoInitialize fills the inherited Macros table with fixed page fields and registers lookups for
 * url_absolute and path_to_root. DoProcess then scans the text and resolves each match from that
 * table or, for two names given a second argument, by computing the value on the spot. Every
 * result goes through a new RenderDispatcher before it is substituted, so DoProcess depends on the
 * entries DoInitialize put into Macros.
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
    public class RenderPageMacros : RenderMacrosBase
    {
        private readonly IRuntimeBusinessLogicHost _host;
        /// <summary>
        /// Group 1 is the macro name, group 2 the optional argument including any single quotes,
        /// group 3 the same argument without them; for example #page(last_change, 'dd.MM.yyyy')
        /// gives last_change, 'dd.MM.yyyy' and dd.MM.yyyy.
        /// </summary>
        private const string Searchpattern = @"#page\(\s*\'?(\w+)\'?\s*,?\s*(\'?([\w_,.% ]+)\'?)?\s*\)";
        private readonly Regex _rx = new Regex(Searchpattern);

        public RenderPageMacros(IRuntimeBusinessLogicHost host, RenderDispatcher dispatcher, RenderingContext context, IRenderingInputOutputContexts inputOutputContexts)
            : base(dispatcher, context, inputOutputContexts)
        {
            _host = host;
        }

        protected override string DoProcess(string textToProcess)
        {
            // A plain substring test skips the regex and the stop check when the text holds no
            // page macro.
            if (textToProcess.Contains("#page("))
            {
                Engine.Gui.CheckAsyncStopProcessing();

                MatchCollection matchCollection = _rx.Matches(textToProcess);
                foreach (Match match in matchCollection)
                {
                    var groupCollection =
                        ProducerStringHelper.GetEffectiveMatchGroups(match);
                    string parameterName = groupCollection[1].Value;

                    string macroProcessedValue = null;
                    // Two or fewer effective groups is taken to mean the macro had no argument, so
                    // the name is looked up in Macros; for example #page(title) gives the page
                    // title, or its name when the title is empty.
                    if (groupCollection.Count <= 2)
                    {
                        macroProcessedValue = Macros[parameterName];
                    }
                    else
                    {
                        // With an argument only last_change and url_absolute are handled; for any
                        // other name macroProcessedValue stays null here.
                        string parameterValue = groupCollection[2].Value;

                        if (parameterName == "last_change")
                        {
                            DateTime lastChangeDate = WebPage.ModifyDate;
                            // The quote characters in the format would be treated as literal
                            // delimiters by DateTime.ToString, so they are removed before formatting.
                            macroProcessedValue = lastChangeDate.ToString(parameterValue.Trim('\''));
                            // Quotes at either end of the formatted date are stripped too, so the
                            // substituted text never starts or ends with a single quote.
                            macroProcessedValue = macroProcessedValue.Trim('\'');
                        }
                        else if (parameterName == "url_absolute")
                        {
                            NorvoFen.RuntimeBusinessLogic.Template.Core.Entities.TemplateProject templateProject;
                            // An empty argument means the page's own template project; otherwise
                            // the argument is a symbolic name resolved through the web project's
                            // template links, and an unknown name stops rendering with a
                            // RenderException.
                            if (string.IsNullOrEmpty(parameterValue))
                            {
                                templateProject = TemplateProject;
                            }
                            else
                            {
                                NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection.WebSettingsTemplateLink link =
                                    WebProject.SettingsTemplateLink.GetTemplateLinkBySymbolicName(parameterValue);
                                if (link == null)
                                    throw new RenderException(string.Format(Properties.Resources.Str_RenderPageMacros_NameCannotBeFound, parameterValue));
                                templateProject = link.GetTemplateProject();
                            }

                            // The output path is built for the chosen template project and then
                            // joined onto the site address with its protocol, giving the page's
                            // absolute URL for that template.
                            string pagefilepath = WebProject.PageManager.GetVirtualRelativePageOutputFilePath(WebPage, templateProject, true);

                            string absoluteUrl = ZlpPathHelper.CombineVirtual(WebProject.SettingsGeneral.WwwAddressWithProtocol, pagefilepath);

                            macroProcessedValue = absoluteUrl;
                        }

                    }
                    // The value is passed by ref, so whatever the dispatcher's constructor leaves
                    // in macroProcessedValue is what gets substituted; the renderer variable is
                    // not used afterwards.
                    RenderDispatcher renderer =
                        new RenderDispatcher(_host, Dispatcher, Context, InputOutputContexts, ref macroProcessedValue);

                    // String.Replace swaps every occurrence of the same macro text at once, so a
                    // repeated identical macro is expanded on its first match and later matches
                    // find nothing left; a null value removes the macro text.
                    textToProcess = textToProcess.Replace(match.Value, macroProcessedValue);
                }
            }
            return textToProcess;
        }

        protected override void DoInitialize()
        {
            Macros["name"] = WebPage.Name;
            Macros["title"] = string.IsNullOrEmpty(WebPage.Title) ? WebPage.Name : WebPage.Title;
            Macros["id"] = Convert.ToString(WebPage.ID);
            Macros["oid"] = WebPage.ObjectID;
            Macros["editor"] = WebPage.LastEditorName;
            Macros["description"] = WebPage.Description;
            // Without an argument last_change is the modification date as a short date string in
            // the current culture.
            Macros["last_change"] = WebPage.ModifyDate.ToShortDateString();
            // url_absolute without an argument comes from a delegate rather than a stored string
            // and uses the current template project, matching the empty-argument branch in
            // DoProcess.
            Macros.SetDynamicKeyLookup("url_absolute",
                                       delegate
                                           {
                                               string pagefilepath = WebProject.PageManager.GetVirtualRelativePageOutputFilePath(WebPage, TemplateProject, true);
                                               string absoluteUrl = ZlpPathHelper.CombineVirtual(WebProject.SettingsGeneral.WwwAddressWithProtocol, pagefilepath);
                                               return absoluteUrl;
                                           });
            // path_to_root yields the relative media path from RenderPage; the secure path that
            // GetRelativeMediaPath also returns is discarded.
            Macros.SetDynamicKeyLookup("path_to_root",
                                       delegate
                                           {
                                               string mediaPath, secureMediaPath;
                                               RenderPage.GetRelativeMediaPath(WebPage, out mediaPath, out secureMediaPath);
                                               return mediaPath;
                                           });
        }
    }
}
