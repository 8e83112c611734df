/*
 * Expands #web(name) macros with site-wide values of the web project. DoInitialize stores the site
 * address, the address with protocol and the site title in Macros, and registers delegates for
 * rss_url and rss_name. Both delegates call calculateRssMacros, which fills two shared fields from
 * one RssGenerator the first time either is needed. DoProcess replaces each match with its Macros
 * value after passing it through a new RenderDispatcher.
 */
using System.Text.RegularExpressions;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.RuntimeBusinessLogic.Rendering.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Rss;
using NorvoFen.RuntimeBusinessLogic.AppHost;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Macros
{
    public class RenderWebMacros : RenderMacrosBase
    {
        private readonly IRuntimeBusinessLogicHost _host;
        /// <summary>
        /// Only a bare name is accepted, with optional quotes and no second argument.
        /// </summary>
        private const string Searchpattern = @"#web\(\s*\'?(\w+)\'?\s*\)";
        private readonly Regex _rx = new Regex(Searchpattern);

        public RenderWebMacros(IRuntimeBusinessLogicHost host, RenderDispatcher dispatcher, RenderingContext context, IRenderingInputOutputContexts inputOutputContexts)
            : base(dispatcher, context, inputOutputContexts)
        {
            _host = host;
        }

        protected override string DoProcess(string textToProcess)
        {
            if (textToProcess.Contains("#web("))
            {
                Engine.Gui.CheckAsyncStopProcessing();

                MatchCollection matchCollection = _rx.Matches(textToProcess);
                foreach (Match match in matchCollection)
                {
                    var groupCollection =
                        ProducerStringHelper.GetEffectiveMatchGroups(match);
                    string macroName = groupCollection[1].Value;

                    // Every match is resolved through Macros, so rss_url and rss_name reach the
                    // delegates registered in DoInitialize.
                    string macroProcessedValue = Macros[macroName];
                    RenderDispatcher renderer =
                        new RenderDispatcher(_host, Dispatcher, Context, InputOutputContexts, ref macroProcessedValue);

                    textToProcess = textToProcess.Replace(match.Value, macroProcessedValue);
                }
            }
            return textToProcess;
        }

        /// <summary>
        /// Cache shared by the rss_url and rss_name lookups; the flag records that both strings
        /// have been computed.
        /// </summary>
        private bool _rssCalculated;
        private string _rssFeedName;
        private string _rssFeedUrl;

        protected override void DoInitialize()
        {
            Macros["address"] = WebProject.SettingsGeneral.WwwAddress;
            Macros["address_url"] = WebProject.SettingsGeneral.WwwAddressWithProtocol;
            Macros["name"] = WebProject.SettingsGeneral.Title;
            Macros.SetDynamicKeyLookup("rss_url",
                                       delegate
                                           {
                                               calculateRssMacros();
                                               return _rssFeedUrl;
                                           });
            Macros.SetDynamicKeyLookup("rss_name",
                                       delegate
                                           {
                                               calculateRssMacros();
                                               return _rssFeedName;
                                           });
        }

        private void calculateRssMacros()
        {
            // The flag is set before the generator runs, so at most one generator is created per
            // instance, even when both rss macros appear.
            if (!_rssCalculated)
            {
                _rssCalculated = true;

                // The feed URL and name are computed for the page the dispatcher is rendering.
                RssGenerator rssGenerator = new RssGenerator(_host, WebProject, Dispatcher.Page.WebPage, StoreInformation, TemplateProject, Engine.Gui, Engine, Context, InputOutputContexts);
                _rssFeedUrl = rssGenerator.GetRssFeedUrl(Dispatcher.Page.WebPage);
                _rssFeedName = rssGenerator.GetRssFeedName();
            }
        }
    }
}
