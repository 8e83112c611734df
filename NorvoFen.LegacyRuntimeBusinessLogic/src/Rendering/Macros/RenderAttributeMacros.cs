/*
 * Expands #attribute(name) and #html(name) macros in text, replacing each with the value of the
 * current page's attribute of that name. DoProcess is the entry point called through
 * RenderMacrosBase. It finds every macro with one shared regex and looks each name up through
 * doGetAttributeByName. It then runs the found value through a nested RenderDispatcher so that
 * macros inside it expand too, and removes the macro when no attribute exists. Separate static
 * helpers look up global and inherited attributes and build the localized footer link.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Macros
{
    using System;
    using System.Text.RegularExpressions;
    using LegacyRuntimeBase.Logging;
    using LegacyRuntimeBase.Model;
    using LegacyRuntimeBase.Sys;
    using LegacyRuntimeBusinessLogic.AppHost;
    using LegacyRuntimeBusinessLogic.Rendering.Contexts;
    using LegacyRuntimeBusinessLogic.Rendering.Core;
    using LegacyRuntimeBusinessLogic.Webbing.Attributes;
    using LegacyRuntimeBusinessLogic.Webbing.Pages;
    using LegacyRuntimeBusinessLogic.Webbing.Projects;

    public class RenderAttributeMacros : RenderMacrosBase
    {
        #region Constants

        /// <summary>
        /// Group 1 is the modifier and group 2 the name, with optional single quotes and spaces
        /// around it; #attribute( 'title' ) gives "attribute" and "title", and #html(footer) gives
        /// "html" and "footer". The name needs at least one character and cannot contain a quote or
        /// a closing parenthesis.
        /// </summary>
        private const string Searchpattern = "#(attribute|html)\\(\\s*\\'?([^'\\)]+)\\'?\\s*\\)";

        #endregion

        #region Fields

        private readonly IRuntimeBusinessLogicHost _host;
        private readonly Regex _rx = new Regex(Searchpattern);

        #endregion

        #region Constructors

        public RenderAttributeMacros(IRuntimeBusinessLogicHost host, RenderDispatcher dispatcher, RenderingContext context, IRenderingInputOutputContexts inputOutputContexts)
            : base(dispatcher, context, inputOutputContexts)
        {
            _host = host;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gives public read-only access to the same pattern that the instance regex is built from.
        /// </summary>
        public static string SearchPattern
        {
            get { return Searchpattern; }
        }

        #endregion

        protected override string DoProcess(string textToProcess)
        {
            // A plain ordinal search for either macro start runs first, so text without macros
            // skips both the stop check and the regex.
            if (textToProcess.IndexOf("#attribute(", StringComparison.Ordinal) >= 0 | textToProcess.IndexOf("#html(", StringComparison.Ordinal) >= 0)
            {
                // Check if the user has requested to stop the thread.
                Engine.Gui.CheckAsyncStopProcessing();

                // Matches are taken from the text as it was before any replacement, so the loop
                // can rewrite textToProcess without changing which macros it visits.
                MatchCollection rxResultAttributes = this._rx.Matches(textToProcess);

                foreach (Match rxMatch in rxResultAttributes)
                {
                    var rxMatchGroups = ProducerStringHelper.GetEffectiveMatchGroups(rxMatch);
                    string modifier = rxMatchGroups[1].Value;
                    string attributeName = rxMatchGroups[2].Value;

                    WebAttribute webAttribute = doGetAttributeByName(attributeName);
                    // A missing attribute is logged as a warning only for #attribute, and only
                    // when a log is attached; an unknown name in #html is dropped silently.
                    if (EmptyHelper.IsNullOrEmpty(webAttribute))
                    {
                        if (modifier != "html")
                        {
                            if (Log != null)
                            {
                                Log.LogWarning(String.Format(Properties.Resources.Str_RenderAttributeMacros_CannotReplaceAttribute, attributeName));
                            }
                        }
                    }

                    if (EmptyHelper.IsNullOrEmpty(webAttribute))
                    {
                        // In both cases an unresolved macro is removed from the output rather than
                        // left as literal text.
                        textToProcess = textToProcess.Replace(rxMatch.Value, String.Empty);
                    }
                    else
                    {
                        // The value is passed by reference to a nested dispatcher that shares this
                        // dispatcher, context and IO contexts, and whatever it leaves in
                        // attributeContent is what gets inserted.
                        string attributeContent = webAttribute.Value;

                        // every attribute can contain other macros
                        new RenderDispatcher(_host, this.Dispatcher, this.Context, this.InputOutputContexts, ref attributeContent);

                        // String.Replace swaps every identical occurrence at once, so when the
                        // same macro appears twice, the second match finds nothing left and
                        // changes nothing.
                        textToProcess = textToProcess.Replace(rxMatch.Value, attributeContent);
                    }
                }
            }

            return textToProcess;
        }

        /// <summary>
        /// These two static helpers only delegate: to the project's attribute manager for global
        /// values, and to the page for inherited attributes. Neither uses instance state.
        /// </summary>
        public static string GetGlobalAttribute(WebProject project, string attributeName)
        {
            return project.AttributeManager.LookupGlobalAttributeValue(attributeName);
        }

        public static WebAttribute GetInheritedAttribute(WebPage page, string attributeName)
        {
            return page.GetInheritedAttribute(attributeName);
        }

        /// <summary>
        /// Returns null for an empty name without asking the page. Names coming from DoProcess
        /// always have at least one character, because the pattern requires one.
        /// </summary>
        private WebAttribute doGetAttributeByName(string attributeName)
        {
            if (String.IsNullOrEmpty(attributeName))
            {
                return null;
            }

            var attributeValue = WebPage.GetAttributeByName(attributeName);

            return attributeValue;
        }

        /// <summary>
        /// Builds the footer credit from an opening anchor with class zp, whose href and title come
        /// from resources. The localized message places the opening and closing tags around its
        /// link text through {0} and {1}.
        /// </summary>
        public static string GetNorvoFenFooterLink()
        {
            var zFooterUrl = Properties.Resources.RenderAttributeMacros_getNorvoFenFooterLink_http___www_norvofen_com_index_html;
            var zFooterTtl = Properties.Resources.RenderAttributeMacros_getNorvoFenFooterLink_Create_your_own_website_with_Desktop_CMS;
            var aHref = String.Format("<a href=\"{0}\" title=\"{1}\" class=\"zp\">", zFooterUrl, zFooterTtl);
            const string aClose = "</a>";

            string msg = String.Format(Properties.Resources.RenderAttributeMacros_getNorvoFenFooterLink_made_with__0_NorvoFen_Desktop_CMS_1_, aHref, aClose);
            return msg;
        }

        /// <summary>
        /// Nothing to prepare; the regex is created together with the instance.
        /// </summary>
        protected override void DoInitialize()
        {
        }
    }
}
