/*
 * Custom XsltContext under which XPath queries can call extension functions in the extension
 * namespace, bound to the z prefix by XPathHelper. ResolveFunction maps each supported name to an
 * XPathExtensionFunctions instance with a fixed arity and result type; unknown names and other
 * namespaces resolve to null. The argument list given to the constructor is exposed through
 * ArgList, where XPathExtensionVariable reads values.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace NorvoFen.RuntimeBase.Sys.Xslt;

public class ImporterCustomXsltContext : XsltContext
{
    internal const string ExtensionsNamespace = "z";
    internal const string ExtensionsNamespaceUri = @"http://htmlimporter.example";

    public ImporterCustomXsltContext(NameTable nt, XsltArgumentList args)
        : base(nt)
    {
        argumentList = args;
    }

    public override IXsltContextFunction ResolveFunction(string prefix, string name, XPathResultType[] argTypes)
    {
        // Resolution compares the namespace URI, not the prefix, so any prefix bound to this URI
        // reaches these functions.
        if (LookupNamespace(prefix) == ExtensionsNamespaceUri)
        {
            switch (name)
            {
                case "is-empty":
                case "is-non-empty":
                    // Min and max arity are equal, so each function takes exactly one or two
                    // arguments.
                    return new XPathExtensionFunctions(1, 1, XPathResultType.Boolean, argTypes, name);
                case "equals-ci":
                    return new XPathExtensionFunctions(2, 2, XPathResultType.Boolean, argTypes, name);
                case "starts-with-ci":
                    return new XPathExtensionFunctions(2, 2, XPathResultType.Boolean, argTypes, name);
                case "lower-case":
                    return new XPathExtensionFunctions(1, 1, XPathResultType.Navigator, argTypes, name);
                case "contains-ci":
                    return new XPathExtensionFunctions(2, 2, XPathResultType.Boolean, argTypes, name);
                case "is-regex-match":
                    return new XPathExtensionFunctions(2, 2, XPathResultType.Boolean, argTypes, name);
            }
        }
        return null;
    }

    public override IXsltContextVariable ResolveVariable(string prefix, string name)
    {
        // Variables in the extension namespace, or with any non-empty prefix, throw; unprefixed
        // variables resolve to null.
        if (LookupNamespace(prefix) == ExtensionsNamespaceUri || !prefix.Equals(string.Empty))
            throw new XPathException($"Variable '{prefix}:{name}' is not defined.");
        return null;
    }

    private XsltArgumentList argumentList;

    public override bool PreserveWhitespace(XPathNavigator node)
    {
        return false;
    }

    /// <summary>
    /// Returning 0 treats every pair of documents as equal in document order.
    /// </summary>
    public override int CompareDocument(string baseUri, string nextbaseUri)
    {
        return 0;
    }

    /// <summary>
    /// Whitespace reports true, while PreserveWhitespace returns false for every node.
    /// </summary>
    public override bool Whitespace => true;

    public XsltArgumentList ArgList => argumentList;
}
