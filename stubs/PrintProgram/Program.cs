// Stand-in for the print programs zpprint.exe and garbetor.exe: PrintProgram.exe "<parameters file>" reads the
// parameters file that 005's managers write, prints the pages' text to a PDF or a PNG and reports failures the way
// the managers read them (exit code, standard error, the error log and the serialized exception file).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NorvoFen.Printing.MainConsole.Shared;

namespace PrintProgram
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var text = File.ReadAllText(args[0]);
            if (!text.TrimStart().StartsWith("{"))
            {
                return printOlderPdf(text);
            }

            var json = JObject.Parse(text);
            return (string)json[ExchangeFileEntries.Action] == ExchangeFileEntries.ActionImage
                ? printImage(json)
                : printPdf(json.ToObject<CorePdfGeneratorInformation>());
        }

        /// <summary>
        /// garbetor.exe: one "key=value" line per entry, the URLs as url1, url2, …; errors go to standard error.
        /// </summary>
        private static int printOlderPdf(string text)
        {
            var entries = new Dictionary<string, string>();
            foreach (var line in text.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries))
            {
                var i = line.IndexOf('=');
                entries[line.Substring(0, i)] = PrintingHelper.DecodeMultiLine(line.Substring(i + 1), true);
            }

            string get(string key) => entries.TryGetValue(key, out var value) ? value : null;
            float number(string key) => float.Parse(get(key), CultureInfo.InvariantCulture);

            try
            {
                var urls = new List<string>();
                for (var n = 1; get(ExchangeFileEntries.Url + n) != null; n++)
                {
                    urls.Add(get(ExchangeFileEntries.Url + n));
                }

                PdfDocumentWriter.Write(
                    get(ExchangeFileEntries.Pdf), urls.Select(PageText.Read).ToList(),
                    get(ExchangeFileEntries.HeaderTitle), bool.Parse(get(ExchangeFileEntries.FooterPageNumbers)),
                    number(ExchangeFileEntries.PageMarginLeft), number(ExchangeFileEntries.PageMarginRight),
                    number(ExchangeFileEntries.PageMarginTop), number(ExchangeFileEntries.PageMarginBottom));
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }

        /// <summary>
        /// zpprint.exe, PDF: the serialized CorePdfGeneratorInformation; errors go to the error log and the
        /// exception file.
        /// </summary>
        private static int printPdf(CorePdfGeneratorInformation info)
        {
            try
            {
                PdfDocumentWriter.Write(
                    info.DestinationPdfFilePath, info.Urls.Select(PageText.Read).ToList(),
                    info.HeaderTitle, info.PrintFooterPageNumbers,
                    info.MarginLeft, info.MarginRight, info.MarginTop, info.MarginBottom);
                return 0;
            }
            catch (Exception e)
            {
                File.AppendAllText(info.TempErrorLogFilePath, e.ToString());
                File.WriteAllText(info.TempErrorExceptionFilePath, JsonConvert.SerializeObject(e));
                return 1;
            }
        }

        /// <summary>
        /// zpprint.exe, image: flat ExchangeFileEntries keys; errors go to the error log.
        /// </summary>
        private static int printImage(JObject json)
        {
            string get(string key) => (string)json[key];

            try
            {
                var imageFilePath = get(ExchangeFileEntries.Image);
                if (!json.Value<bool>(ExchangeFileEntries.CefHeadlessIgnoreExistingScreenshot) && File.Exists(imageFilePath))
                {
                    throw new IOException($"Image file '{imageFilePath}' already exists.");
                }

                var text = PageText.Read(get(ExchangeFileEntries.Url));
                // The page is taken as ready after this time.
                Thread.Sleep(json.Value<int>(ExchangeFileEntries.SleepSeconds) * 1000);

                var width = json.Value<int>(ExchangeFileEntries.BrowserWidthPixel);
                var height = json.Value<int>(ExchangeFileEntries.BrowserHeightPixel);
                using (var bitmap = new Bitmap(width > 0 ? width : 1024, height > 0 ? height : 768))
                using (var graphics = Graphics.FromImage(bitmap))
                using (var font = new Font(FontFamily.GenericSansSerif, 12))
                {
                    graphics.Clear(Color.White);
                    graphics.DrawString(text, font, Brushes.Black, new RectangleF(8, 8, bitmap.Width - 16, bitmap.Height - 16));
                    bitmap.Save(imageFilePath, ImageFormat.Png);
                }
                return 0;
            }
            catch (Exception e)
            {
                File.AppendAllText(get(ExchangeFileEntries.TempErrorLogFilePath), e.ToString());
                return 1;
            }
        }
    }
}
