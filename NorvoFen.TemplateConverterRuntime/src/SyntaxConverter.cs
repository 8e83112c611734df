using System.Text.RegularExpressions;
using NorvoFen.ToolsConverterRuntime.Tools;
using ZetaShortPaths;

namespace NorvoFen.TemplateConverterRuntime.TemplateConversion
{
    public static class SyntaxConverter
    {
        public static string Convert(string input, SyntaxConverterContext context)
        {
            // Null, empty or whitespace-only input is returned as is and skips every replacement.
            if (string.IsNullOrWhiteSpace(input))
            {
                return input;
            }

            input = coreConvert(input, context);

            return input;
        }

        private static string coreConvert(string input, SyntaxConverterContext context)
        {
            // The variable i is passed by reference to every RegexHelper call below, so all of
            // them share and may update the same value.
            var i = 0;

            // Titelzeile der Seite setzen.
            input = RegexHelper.ReplaceSimple(ref i, input,
                @"<title>.*?</title>",
                @"<title><$= page.title $></title>",
                RegexOptions.Singleline | RegexOptions.IgnoreCase
            );

            // Meta-Tag für Keyword-Attribut setzen.
            input = RegexHelper.ReplaceSimpleIgnoreBlanks(ref i, input,
                @"<meta name=""keywords"" content="".*?"" />",
                @"<meta name=""keywords"" content=""<$= page.keywords $>"" />",
                RegexOptions.Singleline | RegexOptions.IgnoreCase
            );

            // Meta-Tag für Description-Attribut setzen.
            input = RegexHelper.ReplaceSimpleIgnoreBlanks(ref i, input,
                @"<meta name=""description"" content="".*?"" />",
                @"<meta name=""description"" content=""<$= page.description $>"" />",
                RegexOptions.Singleline | RegexOptions.IgnoreCase
            );

            // Meta-Tag für Charset setzen.
            input = RegexHelper.ReplaceSimpleIgnoreBlanks(ref i, input,
                @"<meta charset="".*?"" />",
                @"<meta charset=""<$= project.charset $>"" />",
                RegexOptions.Singleline | RegexOptions.IgnoreCase
            );

            // Meta-Tag für Generator setzen.
            input = RegexHelper.ReplaceSimpleIgnoreBlanks(ref i, input,
                @"<meta name=""generator"" content="".*?"" />",
                @"<meta name=""generator"" content=""<$= system.generator $>"" />",
                RegexOptions.Singleline | RegexOptions.IgnoreCase
            );

            // jQuery-Referenz entfernen.
            input = RegexHelper.ReplaceSimpleIgnoreBlanks(ref i, input,
                @"<script type=""text/javascript"" src=""#page\(path_to_root\)media/Scripting/ServerSideScripting/jQuery/jquery-1.7.min.js""></script>",
                @"",
                RegexOptions.Singleline | RegexOptions.IgnoreCase
            );

            // N2 Zp-widgets.js-Referenz entfernen.
            input = RegexHelper.ReplaceSimpleIgnoreBlanks(ref i, input,
                @"<script type=""text/javascript"" src=""#page\(path_to_root\)media/Scripting/ServerSideScripting/js/zp-widgets.js""></script>",
                @"",
                RegexOptions.Singleline | RegexOptions.IgnoreCase
            );

            // RSS-Anzeige.
            input = RegexHelper.Replace(true, ref i, input,
@"<$
                if project_.Rss then
                    dim info
                    for each info in projectFolder_.RssFeeds $>
                    <link rel=""alternate"" type=""application/rss+xml"" title=""<$=info.RssFeedName$>"" href=""<$=info.RssFeedUrl$>"" />
                <$  next
                end if $>",
@"<$= system.partial(""rss.html"") $>",
RegexOptions.Singleline | RegexOptions.IgnoreCase
            );

            // RSS-Anzeige.
            input = RegexHelper.Replace(true, ref i, input,
@"<$
                if ( project.Rss ) {
                    var info
                    for each info in projectFolder.RssFeeds $>
                    <link rel=""alternate"" type=""application/rss+xml"" title=""<$=info.RssFeedName$>"" href=""<$=info.RssFeedUrl$>"" />
                <$  next
                } $>",
@"<$= system.partial(""rss.html"") $>",
RegexOptions.Singleline | RegexOptions.IgnoreCase
            );

            // Breadcrumbs ersetzen.
            input = RegexHelper.ReplaceSimpleIgnoreBlanks(ref i, input,
@"<zp:grid type=""path"">.*?</zp:grid>",
@"<$= system.partial(""breadcrumbs.html"", ""#attribute(breadcrumb)"", ""#attribute(breadcrumb_separator)"") $>",
            RegexOptions.Singleline | RegexOptions.IgnoreCase
            );

            // Nur für ZpArea-Tags: Area-Templating ersetzen.
            input = RegexHelper.ReplaceSimpleIgnoreBlanks(ref i, input,
@"<zp:grid type=""area"">.*?<zp:param name=""area-name"" value=""(.*?)"" />.*?</zp:grid>",
@"<$= system.partial(""area.html"", ""$1"", TODOERSETZENNUMCOLS) $>",
            RegexOptions.Singleline | RegexOptions.IgnoreCase
            );

            input = input.ReplaceNoCase(@"""Banner"", TODOERSETZENNUMCOLS", @"""Banner"", 4");
            input = input.ReplaceNoCase(@"""Standard"", TODOERSETZENNUMCOLS", @"""Standard"", 4");
            input = input.ReplaceNoCase(@"""Footer"", TODOERSETZENNUMCOLS", @"""Footer"", 4");
            input = input.ReplaceNoCase(@"""News"", TODOERSETZENNUMCOLS", @"""News"", 1");
            // Any area name not listed above loses the marker together with its comma, leaving
            // only the name argument. This step must follow the specific replacements, or they
            // would find no marker to match.
            input = input.ReplaceNoCase(@", TODOERSETZENNUMCOLS", @"");
            // Depends on the marker removal just before it: a Header area first turns into
            // partial("area.html", "Header") and is then redirected to the header partial.
            input = input.ReplaceNoCase(@"<$= system.partial(""area.html"", ""Header"") $>", @"<$= system.partial(""header.html"", ""Header"") $>");

            return input;
        }
    }
}
