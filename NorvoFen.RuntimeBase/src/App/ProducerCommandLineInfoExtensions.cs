/*
 * Passes the possibly null command-line URL to UrlSchemeParserRaw.Parse and returns its nullable
 * result.
 */
using RalroVik.Helper;

namespace NorvoFen.RuntimeBase.App;

public static class ProducerCommandLineInfoExtensions
{
    public static UriSchemaActionObjectInfo? GetObjectViaUrlInfo(this ProducerCommandLineInfo cli)
    {
        return UrlSchemeParserRaw.Parse(cli.Url);
    }
}
