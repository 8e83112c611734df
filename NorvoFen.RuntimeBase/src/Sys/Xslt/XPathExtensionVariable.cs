/*
 * Reads a variable value from the argument list of the ImporterCustomXsltContext, using the prefix
 * as the namespace URI, and returns a plain object when no value is found. Evaluate casts the
 * context, so any other context type throws InvalidCastException.
 */
using System.Xml.XPath;
using System.Xml.Xsl;

namespace NorvoFen.RuntimeBase.Sys.Xslt;

public class XPathExtensionVariable : IXsltContextVariable
{
    public XPathExtensionVariable(string prefix, string varName)
    {
        this.prefix = prefix;
        this.varName = varName;
    }

    public object Evaluate(XsltContext xsltContext)
    {
        var exvc = (ImporterCustomXsltContext)xsltContext;
        var xam = exvc.ArgList;
        return xam.GetParam(varName, prefix) ?? new();
    }

    public bool IsLocal => false;


    public bool IsParam => false;


    public XPathResultType VariableType => XPathResultType.Any;

    private string prefix;

    private string varName;
}
