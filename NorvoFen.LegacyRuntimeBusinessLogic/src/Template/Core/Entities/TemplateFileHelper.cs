/*
 * Removes the manuallyModified attribute from every text element under /template/texts in a
 * template XML file, and writes the file back only if something was removed.
 */
using System.Xml;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities {
    public class TemplateFileHelper {
        public static void MarkAllTextTemplatesAsNonModified(string templateXmlFilePath) {
            XmlDocument doc = new XmlDocument();
            // With XmlResolver set to null, loading does not resolve external resources such as
            // DTDs.
            doc.XmlResolver = null;

            doc.Load(templateXmlFilePath);

            bool modified = false;

            // Matches only text elements whose manuallyModified value is non-empty; an attribute
            // with an empty value stays in place.
            XmlNodeList modifiedNodes = doc.SelectNodes("/template/texts/text[string-length(@manuallyModified)>0]");

            if (modifiedNodes != null) {
                foreach (XmlNode node in modifiedNodes) {
                    if (node.Attributes != null) {
                        node.Attributes.RemoveNamedItem("manuallyModified");
                        modified = true;
                    }
                }
            }

            if (modified) {
                doc.Save(templateXmlFilePath);
            }
        }
    }
}
