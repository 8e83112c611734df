/*
 * Expands #page(...) macros in template text into values of the page being rendered. DoInitialize
 * fills the inherited Macros table with fixed page values and registers url_absolute and
 * path_to_root as delegates that run at lookup. DoProcess finds each #page match and either reads
 * that table or, when an argument follows the name, formats the modify date or builds an absolute
 * URL for a chosen template. Each replacement goes by reference through a new RenderDispatcher
 * built on the current dispatcher and contexts, and the value it holds afterwards is what gets
 * spliced into the text.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.Logging;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Macros
{
    public class RenderPageMacros : RenderMacrosBase
    {
        #region Constants

        /// <summary>
        /// Group 1 is the name and group 2 the optional argument with its quotes. The argument may
        /// hold word characters, commas, dots, percent signs and spaces, so #page(last_change,
        /// 'dd.MM.yyyy') gives name last_change and argument 'dd.MM.yyyy'.
        /// </summary>
        private const string Searchpattern = @"#page\(\s*\'?(\w+)\'?\s*,?\s*(\'?([\w_,.% ]+)\'?)?\s*\)";

        #endregion

        #region Fields

        private readonly Regex _rx = new Regex(Searchpattern);
        private readonly IRuntimeBusinessLogicHost _host;

        #endregion

        #region Construction

        public RenderPageMacros(IRuntimeBusinessLogicHost host, RenderDispatcher dispatcher, RenderingContext context, IRenderingInputOutputContexts inputOutputContexts)
            : base(dispatcher, context, inputOutputContexts)
        {
            _host = host;
        }

        #endregion

        #region RenderMacrosBase Members

        protected override string DoProcess(string textToProcess)
        {
            if (textToProcess.Contains("#page("))
            {
                Engine.Gui.CheckAsyncStopProcessing();
                MatchCollection ms = _rx.Matches(textToProcess);
                foreach (Match m in ms)
                {
                    List<Group> gs = ProducerStringHelper.GetEffectiveMatchGroups(m);
                    string macro = gs[1].Value;
                    string rplacement = null;
                    // Without an argument the name is read from Macros, which covers both the
                    // fixed entries and the dynamic lookups set in DoInitialize.
                    if (gs.Count <= 2)
                    {
                        rplacement = Macros[macro];
                    }
                    else
                    {
                        // The argument group keeps the quotes around it, which DateTime.ToString
                        // would treat as literal delimiters and the template link lookup would
                        // not find, so they are removed first.
                        string macroArgument = gs[2].Value.Trim('\'');
                        // Only last_change and url_absolute take an argument; any other name given
                        // with one keeps the null starting value.
                        if (macro == "last_change")
                        {
                            DateTime date = WebPage.ModifyDate;
                            // The argument is a custom DateTime format string; a pattern that
                            // DateTime cannot use makes ToString throw FormatException.
                            rplacement = date.ToString(macroArgument);
                            rplacement = rplacement.Trim('\'');
                        }
                        else if (macro == "url_absolute")
                        {
                            TemplateProject templateDirectory;
                            // An empty argument gives the same URL as the argument-less
                            // url_absolute lookup. Otherwise the argument is a symbolic template
                            // link name, and an unknown name stops rendering with a
                            // RenderException.
                            if (string.IsNullOrEmpty(macroArgument))
                            {
                                templateDirectory = TemplateProject;
                            }
                            else
                            {
                                WebSettingsTemplateLink stl = WebProject.SettingsTemplateLink.GetTemplateLinkBySymbolicName(macroArgument);
                                if (stl == null)
                                    throw new RenderException(string.Format(Properties.Resources.Str_RenderPageMacros_NameCannotBeFound, macroArgument));

                                templateDirectory = stl.GetTemplateProject();
                            }

                            string virtPath = WebProject.PageManager.GetVirtualRelativePageOutputFilePath(WebPage, templateDirectory, true);
                            string absoluteWww = WebProject.SettingsGeneral.WwwAddressWithProtocol;
                            string url = ZlpPathHelper.CombineVirtual(absoluteWww, virtPath);
                            rplacement = url;
                        }
                    }

                    new RenderDispatcher(_host, Dispatcher, Context, InputOutputContexts, ref rplacement);
                    // Replace swaps every occurrence of the matched text, so a repeated identical
                    // macro is done on its first match and its later matches find nothing left to
                    // replace.
                    textToProcess = textToProcess.Replace(m.Value, rplacement);
                }
            }
            return textToProcess;
        }

        protected override void DoInitialize()
        {
            Macros["name"] = WebPage.Name;
            // The title falls back to the page name when it is null or empty.
            Macros["title"] = string.IsNullOrEmpty(WebPage.Title) ? WebPage.Name : WebPage.Title;
            Macros["id"] = Convert.ToString(WebPage.ID);
            Macros["oid"] = WebPage.ObjectID;
            Macros["editor"] = WebPage.LastEditorName;
            Macros["description"] = WebPage.Description;
            // This uses the short date form of the current culture; the argument form formats the
            // same date in DoProcess.
            Macros["last_change"] = WebPage.ModifyDate.ToShortDateString();
            Macros.SetDynamicKeyLookup("url_absolute", delegate
                                                      {
                                                          var absoluteWww = WebProject.SettingsGeneral.WwwAddressWithProtocol;
                                                          var pageOutputRelativePath = WebProject.PageManager.GetVirtualRelativePageOutputFilePath(WebPage, TemplateProject, true);
                                                          var absoluteUrl = ZlpPathHelper.CombineVirtual(absoluteWww, pageOutputRelativePath);
                                                          return absoluteUrl;
                                                      });
            // GetRelativeMediaPath also yields a media file name, which is dropped here.
            Macros.SetDynamicKeyLookup("path_to_root", delegate
                                                       {
                                                           string pathToRoot;
                                                           string storedMediaFileName;
                                                           RenderPage.GetRelativeMediaPath (WebPage, out pathToRoot, out storedMediaFileName);
                                                           return pathToRoot;
                                                       });
        }

        #endregion
    }
}
