/*
 * Expands "#page(...)" macros in text using values of the current web page. DoInitialize fills the
 * Macros dictionary with fixed values such as name, title, ID, editor, description, short-date
 * last change and absolute URL. DoProcess finds each macro with a regex. A single-argument macro
 * is looked up in that dictionary, while a second argument gives last_change a date format or
 * gives url_absolute a template symbolic name. Every result is rendered again through a new
 * RenderDispatcher before it replaces the macro text.
 */
using System;
using System.Text.RegularExpressions;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;
using Zeta.EnterpriseLibrary.Common.IO;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Macros
{
    public class RenderPageMacros : RenderMacrosBase
    {
        /// <summary>
        /// Group 1 is the value name; the optional, possibly quoted second argument may contain
        /// only word characters, commas, dots, percent signs and spaces.
        /// </summary>
        private const string _SEARCHPATTERN = @"#page\(\s*\'?(\w+)\'?\s*,?\s*(\'?([\w_,.% ]+)\'?)?\s*\)";
        private static readonly Regex _rx = new Regex(_SEARCHPATTERN, RegexOptions.Compiled);

        public RenderPageMacros(RenderDispatcher dispatcher, RenderingContext context)
            : base(dispatcher, context)
        {
        }

        protected override string DoProcess(string textToProcess)
        {
            // This cheap substring test skips both the regex and the stop check for text that has
            // no page macro.
            if (textToProcess.Contains("#page("))
            {
                this.Engine.Gui.CheckAsyncStopProcessing();

                MatchCollection mc = _rx.Matches(textToProcess);
                foreach (Match m in mc)
                {
                    var matches = m.GetEffectiveMatchGroups();

                    string wantedValue = matches[1].Value;
                    string result = null;

                    // With no second argument, for example "#page(title)", the value is taken
                    // directly from the dictionary filled in DoInitialize.
                    if (matches.Count <= 2)
                    {
                         result = this.Macros[wantedValue];
                    }
                    else
                    {
                        // Quotes are stripped, so "#page(last_change, 'dd.MM.yyyy')" passes
                        // dd.MM.yyyy as the date format.
                        string namePageOrTemplate = matches[2].Value.Trim('\'');

                        if (wantedValue == "last_change")
                        {
                            DateTime lastModify = WebPage.ModifyDate;
                            result = lastModify.ToString(namePageOrTemplate);
                            result = result.Trim('\'');
                        }
                        else if (wantedValue == "url_absolute")
                        {
                            TemplateProject projectFolder;
                            // An empty name resolves the URL against the current template project,
                            // matching the default url_absolute value.
                            if (String.IsNullOrEmpty(namePageOrTemplate))
                            {
                                projectFolder = this.TemplateProject;
                            }
                            else
                            {
                                var templateLink = WebProject.Settings.GetTemplateLinkBySymbolicName(namePageOrTemplate, PageRetrieveActiveMode.OnlyActive);
                                if (templateLink == null)
                                {
                                    throw new RenderException(String.Format(Resources.Str_RenderPageMacros_NameCannotBeFound, namePageOrTemplate));
                                }
                                projectFolder = templateLink.TemplateProject;
                            }

                            string protocol = WebProject.Settings.WwwAddressWithProtocol;
                            string path = WebProject.PageManager.GetVirtualRelativePageOutputFilePath(WebPage, projectFolder, Engine.VersioningVersion);
                            string currentWebAddress = PathHelper.CombineVirtual(protocol, path);

                            result = currentWebAddress;
                        }

                    }

                    string s = result;
                    // The value is dispatched again so that macros inside page data are expanded
                    // before substitution.
                    new RenderDispatcher(Dispatcher, Context, ref s);
                    result = s;

                    // Replace swaps every occurrence of this exact macro text, so repeated
                    // identical macros are resolved in one pass.
                    textToProcess = textToProcess.Replace(m.Value, result);
                }

            }

            return textToProcess;
        }

        protected override void DoInitialize()
        {
            base.Macros["name"] = WebPage.Name;
            // Pages without a title fall back to their name.
            base.Macros["title"] = string.IsNullOrEmpty(WebPage.Title) ? WebPage.Name : WebPage.Title;
            base.Macros["id"] =  Convert.ToString(WebPage.ID);
            base.Macros["oid"] = WebPage.ObjectID;
            base.Macros["editor"] = WebPage.LastEditorName;

            base.Macros["description"] = WebPage.Description;
            base.Macros["last_change"] = WebPage.ModifyDate.ToShortDateString();

            string protocol = WebProject.Settings.WwwAddressWithProtocol;
            string path = WebProject.PageManager.GetVirtualRelativePageOutputFilePath(WebPage, TemplateProject, Engine.VersioningVersion);
            string currentWebAddress = PathHelper.CombineVirtual(protocol, path);
            Macros["url_absolute"] = currentWebAddress;
        }

    }
}
