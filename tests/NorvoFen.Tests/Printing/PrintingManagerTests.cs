using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using NorvoFen.Printing.ClientLibrary;
using Xunit;

namespace NorvoFen.Tests.Printing
{
    public class PrintingManagerTests : IDisposable
    {
        private readonly string _folderPath = Path.Combine(Path.GetTempPath(), "printing-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// The print program stand-in, placed as zpprint.exe and garbetor.exe where the managers look.
        /// </summary>
        public PrintingManagerTests()
        {
            Directory.CreateDirectory(_folderPath);
            var binFolderPath = AppDomain.CurrentDomain.BaseDirectory;
            File.Copy(Path.Combine(binFolderPath, "PrintProgram.exe"), Path.Combine(_folderPath, "zpprint.exe"));
            File.Copy(Path.Combine(binFolderPath, "PrintProgram.exe"), Path.Combine(_folderPath, "garbetor.exe"));
            File.Copy(Path.Combine(binFolderPath, "Newtonsoft.Json.dll"), Path.Combine(_folderPath, "Newtonsoft.Json.dll"));
        }

        public void Dispose()
        {
            Directory.Delete(_folderPath, true);
        }

        private string page(string name, string body)
        {
            var filePath = Path.Combine(_folderPath, name);
            File.WriteAllText(filePath, $"<html><head><title>{name}</title></head><body>{body}</body></html>");
            return new Uri(filePath).AbsoluteUri;
        }

        private static string readAndDelete(string filePath)
        {
            var text = Encoding.GetEncoding(28591).GetString(File.ReadAllBytes(filePath));
            File.Delete(filePath);
            return text;
        }

        [Fact]
        public void PdfOfTwoUrls()
        {
            var result = PdfPrintingManager.ExecutePrintSynchronously(new PdfPrintingInformation
            {
                ExecutableFolderPath = _folderPath,
                Urls = new[] { page("one.html", "<h1>First page</h1><p>Opening hours</p>"), page("two.html", "<p>Second page</p>") },
                HeaderTitle = "My site"
            });

            var pdf = readAndDelete(result.TemporaryPdfFilePath);
            Assert.StartsWith("%PDF-", pdf);
            Assert.Contains("/Count 2", pdf);
            Assert.Contains("(First page) Tj T* (Opening hours)", pdf);
            Assert.Contains("(Second page)", pdf);
            Assert.Contains("(My site)", pdf);
        }

        [Fact]
        public void PngOfOneUrl()
        {
            var result = ImagePrintingManager.ExecutePrintSynchronously(new ImagePrintingInformation
            {
                ExecutableFolderPath = _folderPath,
                Url = page("one.html", "<p>Screenshot text</p>"),
                BrowserWidthPixel = 320,
                BrowserHeightPixel = 200,
                SleepSeconds = 0
            });

            using (var image = new Bitmap(result.TemporaryImageFilePath))
            {
                Assert.Equal(new Size(320, 200), image.Size);
                Assert.Contains(Enumerable.Range(0, 100), x => image.GetPixel(x, 15).R < 128);
            }
            File.Delete(result.TemporaryImageFilePath);
        }

        [Fact]
        public void OlderPdfPrint()
        {
            var result = PrintingManager.ExecutePrintSynchronously(new PrintingInformation
            {
                ExecutableFolderPath = _folderPath,
                Urls = new[] { page("one.html", "<p>Old (style) print</p>") },
                HeaderTitle = "Old title",
                PrintFooterPageNumbers = false
            });

            var pdf = readAndDelete(result.TemporaryPdfFilePath);
            Assert.Contains("/Count 1", pdf);
            Assert.Contains("(Old \\(style\\) print)", pdf);
            Assert.Contains("(Old title)", pdf);
            Assert.DoesNotContain("(1 / 1)", pdf);
        }

        [Fact]
        public void FailingPrintProgramGivesTheManagersErrors()
        {
            var missingUrl = new Uri(Path.Combine(_folderPath, "missing.html")).AbsoluteUri;

            var pdfError = Assert.ThrowsAny<Exception>(() => PdfPrintingManager.ExecutePrintSynchronously(
                new PdfPrintingInformation { ExecutableFolderPath = _folderPath, Urls = new[] { missingUrl } }));
            Assert.Contains("missing.html", pdfError.Message);
            Assert.NotNull(pdfError.InnerException);
            Assert.Equal(1, pdfError.Data["Exit code"]);

            var olderError = Assert.Throws<PrintingException>(() => PrintingManager.ExecutePrintSynchronously(
                new PrintingInformation { ExecutableFolderPath = _folderPath, Urls = new[] { missingUrl } }));
            Assert.Equal(1, olderError.ExitCode);
            Assert.Contains("missing.html", olderError.Error);

            var imageError = Assert.Throws<PrintingException>(() => ImagePrintingManager.ExecutePrintSynchronously(
                new ImagePrintingInformation { ExecutableFolderPath = _folderPath, Url = missingUrl, SleepSeconds = 0 }));
            Assert.Equal(1, imageError.ExitCode);
            Assert.Contains("missing.html", (string)imageError.Data["Log"]);
        }

        [Fact]
        public void PrintProgramThatTimesOutGivesNoImage()
        {
            // A server that takes the request and never answers: the page never loads.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var watch = Stopwatch.StartNew();
                var result = ImagePrintingManager.ExecutePrintSynchronously(new ImagePrintingInformation
                {
                    ExecutableFolderPath = _folderPath,
                    Url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/",
                    SleepSeconds = 0,
                    ExternalProcessMaxWaitMilliseconds = 1000
                });

                Assert.Null(result.TemporaryImageFilePath);
                Assert.True(watch.ElapsedMilliseconds < 20000);
            }
            finally
            {
                // Where the process tree can't be killed (no WMI under Mono), this lets the program end.
                listener.Stop();
            }
        }
    }
}
