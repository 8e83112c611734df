/*
 * Expands #web(name) macros into web project values. The address, the address with protocol and
 * the title are set once in DoInitialize, while the RSS feed URL and name are computed only when
 * first looked up. Both RSS lookups share one RssGenerator run guarded by _rssCalculated, so the
 * generator is built at most once per instance. Each replacement passes by reference through a new
 * RenderDispatcher before insertion.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using HtmlAgilityPack;
using NorvoFen.LegacyRuntimeBase.Logging;
using NorvoFen.LegacyRuntimeBase.Model;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Contexts;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Rss;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Macros
{
    public class RenderWebMacros : RenderMacrosBase
    {
        #region Constants

        /// <summary>
        /// The macro takes a single name and no argument, as in #web(rss_url).
        /// </summary>
        private const string Searchpattern = @"#web\(\s*\'?(\w+)\'?\s*\)";

        #endregion

        #region Fields

        private readonly Regex _rx = new Regex(Searchpattern);
        private readonly IRuntimeBusinessLogicHost _host;
        /// <summary>
        /// Set once the RSS values are calculated; _rssFeedName and _rssFeedUrl are read only after
        /// calculateRssMacros has run.
        /// </summary>
        private bool _rssCalculated;
        private string _rssFeedName;
        private string _rssFeedUrl;

        #endregion

        #region Construction

        public RenderWebMacros(IRuntimeBusinessLogicHost host, RenderDispatcher dispatcher, RenderingContext context, IRenderingInputOutputContexts inputOutputContexts)
            : base(dispatcher, context, inputOutputContexts)
        {
            _host = host;
        }
        #endregion

        #region RenderMacrosBase Members

        protected override string DoProcess(string textToProcess)
        {
            if (textToProcess.Contains("#web("))
            {
                Engine.Gui.CheckAsyncStopProcessing();
                MatchCollection ms = _rx.Matches(textToProcess);
                foreach (Match m in ms)
                {
                    List<Group> gs = ProducerStringHelper.GetEffectiveMatchGroups(m);
                    string macro = gs[1].Value;
                    string rplacement = Macros[macro];

                    new RenderDispatcher(_host, Dispatcher, Context, InputOutputContexts, ref rplacement);
                    textToProcess = textToProcess.Replace(m.Value, rplacement);
                }
            }


            return textToProcess;
        }

        private void calculateRssMacros()
        {
            if (!_rssCalculated)
            {
                // The flag is set before the generator runs, so if that throws, later lookups do
                // not retry and both fields keep null.
                _rssCalculated = true;

                // Dispatcher.Page.WebPage goes both to the generator and to GetRssFeedUrl as the
                // page the feed URL is computed from.
                var rssGenerator = new RssGenerator(_host, WebProject, Dispatcher.Page.WebPage, StoreInformation, TemplateProject, Engine.Gui, Engine, Context, InputOutputContexts);
                _rssFeedUrl = rssGenerator.GetRssFeedUrl(Dispatcher.Page.WebPage);
                _rssFeedName = rssGenerator.GetRssFeedName();
            }
        }

        protected override void DoInitialize()
        {
            Macros["address"] = WebProject.SettingsGeneral.WwwAddress;
            Macros["address_url"] = WebProject.SettingsGeneral.WwwAddressWithProtocol;
            Macros["name"] = WebProject.SettingsGeneral.Title;
            Macros.SetDynamicKeyLookup("rss_url", delegate { calculateRssMacros(); return _rssFeedUrl; });
            Macros.SetDynamicKeyLookup("rss_name", delegate { calculateRssMacros(); return _rssFeedName; });
        }

        #endregion
    }
}
