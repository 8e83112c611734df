/*
 * Builds the XPath context used by the helper queries. Each XltVariablePair becomes a parameter
 * with an empty namespace URI, and the z prefix is bound to the extension namespace so that z:
 * functions resolve. A fresh context and NameTable are created on every call.
 */
using System.Xml.Xsl;

namespace NorvoFen.RuntimeBase.Sys.Xslt;

public sealed class XltVariablePair
{
    public string Name { get; set; }

    public object Value { get; set; }
}

public static class XPathHelper
{
    public static ImporterCustomXsltContext GetCommonFunctionsContext(params XltVariablePair[] variables)
    {
        var xam = new XsltArgumentList();
        // Pairs with duplicate names make AddParam throw.
        foreach (var pair in variables)
            xam.AddParam(pair.Name, string.Empty, pair.Value);
        var exvc = new ImporterCustomXsltContext(new(), xam);
        exvc.AddNamespace(ImporterCustomXsltContext.ExtensionsNamespace, ImporterCustomXsltContext.ExtensionsNamespaceUri);
        return exvc;
    }
}
