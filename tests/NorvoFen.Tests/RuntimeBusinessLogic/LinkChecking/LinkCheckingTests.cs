using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.LinkChecking;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.Tests.RuntimeBusinessLogic.TestProject;
using Ralvenor.VoyagerLibrary.Common.IO;
using Xunit;

namespace NorvoFen.Tests.RuntimeBusinessLogic.LinkChecking
{
    public class LinkCheckingTests
    {
        /// <summary>What the editor's link checking window hands in: no proxy, no cancel.</summary>
        private sealed class Environment : ILinkCheckerEnvironment
        {
            public Cancelable Cancelable => null;
            public Task DoProxyProtect(Func<IWebProxy, Task> methodToProtect) => methodToProtect(null);
            public void ReportProgressSimple(string text) { }
            public void ReportProgress(ProgressInfo progressInfo) { }
        }

        [Fact]
        public async Task MissingPageOnALocalServerIsReportedAndAPresentOneIsNot()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            using var server = new HttpListener();
            server.Prefixes.Add($"http://127.0.0.1:{port}/");
            server.Start();
            _ = Task.Run(async () =>
            {
                while (server.IsListening)
                {
                    var context = await server.GetContextAsync();
                    context.Response.StatusCode = context.Request.Url.AbsolutePath == "/hours.html" ? 200 : 404;
                    context.Response.Close();
                }
            });

            using var testProject = TestWebProject.Create();
            var project = testProject.Project;
            var page = project.PageManager.GetAllProjectFolders().First().ChildPages.Cast<WebPage>().First();
            page.Description = $"<a href=\"http://127.0.0.1:{port}/hours.html\">Hours</a> <a href=\"http://127.0.0.1:{port}/gone.html\">Old menu</a>";
            page.Store(StoreInformation.All);

            var result = await new LinkCheckingController(new Environment(), project).Process(
                new LinkCheckingProcessInformation { CheckExternalHyperLinks = true });

            var issue = Assert.Single(result.ResultItems);
            Assert.Equal(page.ID, issue.PageID);
            Assert.Equal($"http://127.0.0.1:{port}/gone.html", issue.ExternalUrl);
            Assert.Contains("404", issue.Description);
            server.Stop();
        }

        /// <summary>Internal links of an article: one to an existing page passes, one to a file that is gone is reported.</summary>
        [Fact]
        public async Task ArticleLinkToAMissingFileIsReportedAndOneToAPageIsNot()
        {
            using var testProject = TestWebProject.Create();
            var project = testProject.Project;
            var folder = project.PageManager.GetAllProjectFolders().First();
            var home = folder.ChildPages.Cast<WebPage>().Single(p => p.Name == "Home");
            var about = folder.ChildPages.Cast<WebPage>().Single(p => p.Name == "About");
            var article = project.PageManager.GetArticles(home, PageActiveMode.All).Single();
            article.Values["text"] = $"<a href=\"oid://page/{about.ObjectID}\">About us</a> <a href=\"oid://file/old-price-list\">Prices</a>";
            article.Store(StoreInformation.All);

            var result = await new LinkCheckingController(new Environment(), project).Process(
                new LinkCheckingProcessInformation { CheckInternalHyperLinks = true });

            var issue = Assert.Single(result.ResultItems);
            Assert.Equal(article.ID, issue.ArticleID);
            Assert.Contains("\"old-price-list\"", issue.Description);
            Assert.True(ProgressInfoHelper.FillValues(issue, project).IsActive);
        }
    }
}
