/*
 * Strips the manuallyModified attribute from text entries in a template XML file, and writes the
 * file back only when something was removed.
 */
using System.Xml;

namespace NorvoFen.RuntimeBusinessLogic.Template.Core.Entities
{
    public class TemplateFileHelper
    {
        public static void MarkAllTextTemplatesAsNonModified(string templateXmlFilePath)
        {
            var doc = new XmlDocument();
            // With no resolver, loading does not fetch external resources named in the file.
            doc.XmlResolver = null;
            doc.Load(templateXmlFilePath);
            bool docChanged = false;
            // Matches only text elements under /template/texts whose manuallyModified value is
            // non-empty.
            var nodeList = doc.SelectNodes("/template/texts/text[string-length(@manuallyModified)>0]");
            if (nodeList != null)
            {
                foreach (XmlNode childNode in nodeList)
                {
                    if (childNode.Attributes != null)
                    {
                        childNode.Attributes.RemoveNamedItem("manuallyModified");
                        docChanged = true;
                    }
                }
            }
            if (docChanged)
            {
                doc.Save(templateXmlFilePath);
            }
        }
    }
}
