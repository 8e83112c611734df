/*
 * Selects the rewrite text generator for the project's web server. Each call reads the server type
 * from a new UrlRewritingSettings for the project, builds the Apache or IIS generator with the
 * same host, scope page and template project, and returns that generator's text.
 */
using System;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UrlRewriting.Generators;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UrlRewriting
{
    internal sealed class UrlRewriteGenerator
    {
        private readonly IRuntimeBusinessLogicHost _host;
        private readonly WebPage _scopePage;
        private readonly TemplateProject _templateProject;
        private readonly WebProject _webProject;

        public UrlRewriteGenerator(IRuntimeBusinessLogicHost host, WebProject webProject, WebPage scopePage, TemplateProject templateProject)
        {
            _host = host;
            _webProject = webProject;
            _scopePage = scopePage;
            _templateProject = templateProject;
        }

        public string GetFullRewriteText()
        {
            var settingsProvider = new UrlRewritingSettings(_webProject);
            switch (settingsProvider.ServerType)
            {
                case UrlRewritingServerType.Apache:
                {
                    var gen = new ApacheRewriteTextGenerator(_host, _webProject, _scopePage, _templateProject);
                    return gen.GetFullRewriteText();
                }
                case UrlRewritingServerType.MicrosoftIis:
                {
                    var gen = new MicrosoftIisRewriteTextGenerator(_host, _webProject, _scopePage, _templateProject);
                    return gen.GetFullRewriteText();
                }
            }
            // Both branches return, so reaching this throw means the server type is neither Apache
            // nor MicrosoftIis.
            throw new ArgumentOutOfRangeException();
        }
    }
}
