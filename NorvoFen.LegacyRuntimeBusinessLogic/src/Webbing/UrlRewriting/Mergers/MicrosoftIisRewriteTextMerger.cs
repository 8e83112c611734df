/*
 * Merges generated IIS web.config rewrite settings into an existing web.config. Both texts are
 * parsed as XML. The existing system.webServer element is looked up directly under configuration,
 * or under a location with path '.' or '', and it is created along with httpErrors and
 * rewrite/rules when missing. The old 404 remove and error entries, and every rule whose name
 * contains 'NorvoFen rule', are replaced by their counterparts from the generated document, which
 * is read only under /configuration/system.webServer. The result is returned as indented XML.
 */
using System.Linq;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UrlRewriting.Mergers
{
    internal class MicrosoftIisRewriteTextMerger : BaseRewriteTextMerger
    {
        protected override string DoMerge(string fullFileContentToMergeInto, string fullFileToMergeFrom)
        {
            var doc = XmlHelper.CreateDocument();
            doc.LoadXml(fullFileContentToMergeInto);

            var newDoc = XmlHelper.CreateDocument();
            newDoc.LoadXml(fullFileToMergeFrom);

            var root = doc.SelectSingleNode("/configuration/system.webServer")
                ?? doc.SelectSingleNode("/configuration/location[@path='.']/system.webServer")
                ?? doc.SelectSingleNode("/configuration/location[@path='']/system.webServer");
            if (root == null)
            {
                // Builds configuration and system.webServer when none of the three locations
                // exists, then reads the element back.
                checkCreateNodes(doc, doc, "/configuration/system.webServer");
                root = doc.SelectSingleNode("/configuration/system.webServer");
            }

            if (root == null)
                throw new System.NullReferenceException();

            checkCreateNodes(doc, root, "httpErrors");
            checkCreateNodes(doc, root, "rewrite/rules");

            var httpErrors = root.SelectSingleNode("httpErrors");
            if (httpErrors == null)
                throw new System.NullReferenceException();

            // remove old remove and error nodes.
            var oldRemoveNode = httpErrors.SelectSingleNode("remove[@statusCode='404' and @subStatusCode='-1']");
            if (oldRemoveNode != null)
                httpErrors.RemoveChild(oldRemoveNode);
            var oldErrorNode = httpErrors.SelectSingleNode("error[@statusCode='404' and @subStatusCode='-1']");
            if (oldErrorNode != null)
                httpErrors.RemoveChild(oldErrorNode);

            var newRemove = newDoc.SelectSingleNode("/configuration/system.webServer/httpErrors/remove[@statusCode='404' and @subStatusCode='-1']");
            XmlNode newNode;
            if (newRemove != null)
            {
                // ImportNode copies the node into doc, because a node that belongs to newDoc can't
                // be appended to another document directly.
                newNode = doc.ImportNode(newRemove, true);
                httpErrors.AppendChild(newNode);
            }

            var newError = newDoc.SelectSingleNode("/configuration/system.webServer/httpErrors/error[@statusCode='404' and @subStatusCode='-1']");
            if (newError != null)
            {
                newNode = doc.ImportNode(newError, true);
                httpErrors.AppendChild(newNode);
            }

            var nodeRules = root.SelectSingleNode("rewrite/rules");
            if (nodeRules == null)
                throw new System.Exception();

            var newRules = nodeRules.SelectNodes("rule[contains(@name, 'NorvoFen rule')]");
            if (newRules != null)
            {
                // The nodes are copied to an array so that they are removed outside the
                // enumeration of the selected list.
                var ruleArray = newRules.Cast<XmlNode>().ToArray();
                foreach (var ruleNode in ruleArray)
                {
                    nodeRules.RemoveChild(ruleNode);
                }
            }

            var rnewRules = newDoc.SelectNodes("/configuration/system.webServer/rewrite/rules/rule[contains(@name, 'NorvoFen rule')]");

            if (rnewRules != null)
            {
                foreach (XmlNode newRuleNode in rnewRules)
                {
                    newNode = doc.ImportNode(newRuleNode, true);
                    // Generated rules are appended after any rules kept from the existing file.
                    nodeRules.AppendChild(newNode);
                }
            }

            return doc.Beautify();
        }

        private static void checkCreateNodes(XmlDocument doc, XmlNode parent, string xpath)
        {
            // Walks the slash-separated path one element name at a time, selecting each child or
            // appending a new element, then descends into it. For example, "rewrite/rules" ensures
            // rewrite, then rules inside it, and the loop stops once the remaining path is empty.
            while (true)
            {
                var newxpath = xpath.Trim('/');
                var parts = newxpath.Split('/');
                var name = parts.First();
                if (string.IsNullOrEmpty(name))
                    return;
                var node = parent.SelectSingleNode(name) ?? parent.AppendChild(doc.CreateElement(name));
                var child = string.Join("/", parts.Skip(1).ToArray());
                parent = node;
                xpath = child;
            }
        }
    }
}
