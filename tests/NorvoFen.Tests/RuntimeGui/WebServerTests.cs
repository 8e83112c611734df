using System.IO;
using System.Net;
using NorvoFen.RuntimeGui.ExtendedWebBrowser;
using NorvoFen.RuntimeGui.ExtendedWebServer;
using Xunit;

namespace NorvoFen.Tests.RuntimeGui
{
    public class WebServerTests
    {
        private static HttpWebResponse get(string url)
        {
            try
            {
                return (HttpWebResponse)WebRequest.Create(url).GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                return (HttpWebResponse)e.Response;
            }
        }

        private static string body(HttpWebResponse response)
        {
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void ServesTextsLocalFilesAndA404OnLoopback()
        {
            var server = new WebServer("test");
            server.Initialize();
            string file = Path.GetTempFileName() + ".txt";
            try
            {
                File.WriteAllText(file, "Dateiinhalt");
                IExternalWebServer browserSide = server;

                string textUrl = browserSide.SetDocumentText(this, "<p>Vorschau</p>");
                string fileUrl = browserSide.SetDocumentFile(this, file);
                Assert.StartsWith(server.CoreBaseFullAbsoluteUrl + "texts/", textUrl);

                var textResponse = get(textUrl);
                Assert.Equal("no-store, no-cache, must-revalidate, max-age=0, proxy-revalidate, s-maxage=0, post-check=0, pre-check=0",
                    textResponse.Headers["Cache-Control"]);
                // No other site's page may read what the server hands out.
                Assert.Null(textResponse.Headers["Access-Control-Allow-Origin"]);
                Assert.Equal("<p>Vorschau</p>", body(textResponse));

                var fileResponse = get(fileUrl);
                Assert.Equal("text/plain", fileResponse.ContentType);
                Assert.Equal("Dateiinhalt", body(fileResponse));
                // A file deleted since is answered with a 404 and not made again.
                File.Delete(file);
                Assert.Equal(HttpStatusCode.NotFound, get(fileUrl).StatusCode);
                Assert.False(File.Exists(file));

                // A second text from the same sender keeps its URL.
                Assert.Equal(textUrl, server.SetDocumentText(this, "<p>Neu</p>"));
                Assert.Equal("<p>Neu</p>", body(get(textUrl)));

                var missing = get(server.CoreBaseFullAbsoluteUrl + "nicht/da.html");
                Assert.Equal(HttpStatusCode.NotFound, missing.StatusCode);
                Assert.Contains("/nicht/da.html", body(missing));
            }
            finally
            {
                server.Uninitialize();
                File.Delete(file);
            }
        }
    }
}
