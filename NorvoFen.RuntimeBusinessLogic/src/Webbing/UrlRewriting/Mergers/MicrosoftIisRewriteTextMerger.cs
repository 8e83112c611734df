/*
 * Merges a generated IIS rewrite fragment into an existing web.config text and returns the
 * beautified result. The target's system.webServer is looked for directly under configuration,
 * then in a location element with path "." or "". It is created under configuration if none of
 * these exists. Inside it, the 404 remove/error entries with subStatusCode -1 and every rule whose
 * name contains "NorvoFen rule" are deleted. The matching nodes from the fragment are then
 * imported and appended. Everything else in the target file is kept as it was.
 */
using System;
using System.Linq;
using System.Xml;
using NorvoFen.RuntimeBusinessLogic.Common;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.UrlRewriting.Mergers
{
	#region internal class MicrosoftIisRewriteTextMerger : BaseRewriteTextMerger
	internal class MicrosoftIisRewriteTextMerger : BaseRewriteTextMerger
	{
		#region protected override string DoMerge(string fullFileContentToMergeInto, string fullFileToMergeFrom)
		protected override string DoMerge(string fullFileContentToMergeInto, string fullFileToMergeFrom)
		{
			XmlDocument docToMergeInto = Ralvenor.VoyagerLibrary.Common.XmlHelper.CreateDocument();
			// LoadXml throws on malformed text, so an invalid input on either side aborts the
			// merge before anything is changed.
			docToMergeInto.LoadXml(fullFileContentToMergeInto);
			//
			XmlDocument docToMergeFrom = Ralvenor.VoyagerLibrary.Common.XmlHelper.CreateDocument();
			docToMergeFrom.LoadXml(fullFileToMergeFrom);
			//
			// Firstly, get the source nodes.
			XmlNode systemWebServerNodeToMergeInto = docToMergeInto.SelectSingleNode("/configuration/system.webServer") ?? docToMergeInto.SelectSingleNode("/configuration/location[@path='.']/system.webServer") ?? docToMergeInto.SelectSingleNode("/configuration/location[@path='']/system.webServer");
			// A new element is created only when all three lookups fail, and it is always placed
			// directly under configuration.
			if (systemWebServerNodeToMergeInto == null)
			{
				// Create it.
				checkCreateNodes(docToMergeInto, docToMergeInto, "/configuration/system.webServer");
				//
				// Select newly created node.
				systemWebServerNodeToMergeInto = docToMergeInto.SelectSingleNode("/configuration/system.webServer");
			}
			if (systemWebServerNodeToMergeInto == null)
			{
				throw new NullReferenceException();
			}
			//
			// Get all necessary nodes.
			checkCreateNodes(docToMergeInto, systemWebServerNodeToMergeInto, "httpErrors");
			// Missing httpErrors and rewrite/rules elements are created here so the selects that
			// follow can find them.
			checkCreateNodes(docToMergeInto, systemWebServerNodeToMergeInto, "rewrite/rules");
			//
			XmlNode httpErrorsNodeToMergeInto = systemWebServerNodeToMergeInto.SelectSingleNode("httpErrors");
			if (httpErrorsNodeToMergeInto == null)
			{
				throw new NullReferenceException();
			}
			//
			// Remove old redirects.
			XmlNode customErrorNode1ToRemove = httpErrorsNodeToMergeInto.SelectSingleNode("remove[@statusCode='404' and @subStatusCode='-1']");
			// Only the first matching remove node and the first matching error node are taken out.
			// Any further duplicates stay.
			if (customErrorNode1ToRemove != null)
			{
				httpErrorsNodeToMergeInto.RemoveChild(customErrorNode1ToRemove);
			}
			//
			// Remove old redirects.
			XmlNode customErrorNode2ToRemove = httpErrorsNodeToMergeInto.SelectSingleNode("error[@statusCode='404' and @subStatusCode='-1']");
			if (customErrorNode2ToRemove != null)
			{
				httpErrorsNodeToMergeInto.RemoveChild(customErrorNode2ToRemove);
			}
			//
			// Add new ones.
			XmlNode customErrorNode1ToOverwriteWith = docToMergeFrom.SelectSingleNode("/configuration/system.webServer/httpErrors/remove[@statusCode='404' and @subStatusCode='-1']");
			// Nodes from the fragment belong to another document and must be imported before they
			// are appended. If a node is missing from the fragment, the old one is removed and
			// nothing replaces it.
			if (customErrorNode1ToOverwriteWith != null)
			{
				XmlNode clone = docToMergeInto.ImportNode(customErrorNode1ToOverwriteWith, true);
				httpErrorsNodeToMergeInto.AppendChild(clone);
			}
			//
			// Add new ones.
			XmlNode customErrorNode2ToOverwriteWith = docToMergeFrom.SelectSingleNode("/configuration/system.webServer/httpErrors/error[@statusCode='404' and @subStatusCode='-1']");
			if (customErrorNode2ToOverwriteWith != null)
			{
				XmlNode clone = docToMergeInto.ImportNode(customErrorNode2ToOverwriteWith, true);
				httpErrorsNodeToMergeInto.AppendChild(clone);
			}
			//
			XmlNode rulesNodeToMergeInto = systemWebServerNodeToMergeInto.SelectSingleNode("rewrite/rules");
			if (rulesNodeToMergeInto == null)
			{
				throw new ZpRuntimeBusinessLogicException();
			}
			//
			// Remove old rules.
			XmlNodeList rulesNodesToRemove = rulesNodeToMergeInto.SelectNodes("rule[contains(@name, 'NorvoFen rule')]");
			// contains() matches any rule name that includes "NorvoFen rule", so a hand-written
			// rule with such a name is removed as well.
			if (rulesNodesToRemove != null)
			{
				// The matches are copied to an array first, so removing children does not disturb
				// the iteration over the selected nodes.
				foreach (XmlNode node in rulesNodesToRemove.Cast<XmlNode>().ToArray())
				{
					rulesNodeToMergeInto.RemoveChild(node);
				}
			}
			//
			// Add new rules.
			XmlNodeList rulesNodesToOverwriteWith = docToMergeFrom.SelectNodes("/configuration/system.webServer/rewrite/rules/rule[contains(@name, 'NorvoFen rule')]");
			if (rulesNodesToOverwriteWith != null)
			{
				// Imported rules keep the fragment's order and go after any rules already present,
				// including custom rules.
				foreach (XmlNode ruleNode in rulesNodesToOverwriteWith)
				{
					XmlNode clone = docToMergeInto.ImportNode(ruleNode, true);
					rulesNodeToMergeInto.AppendChild(clone);
				}
			}
			//
			return ProducerXmlExtensions.Beautify(docToMergeInto);
		}
		#endregion
		#region private static void checkCreateNodes(XmlDocument doc, XmlNode parent, string xpath)
		/// <summary>
		/// Walks the path one segment at a time. Each step selects the first child with that name
		/// under the current parent, appends a new element if there is none, and descends into it.
		/// For example, "rewrite/rules" on a system.webServer that has no rewrite child creates
		/// rewrite and then rules inside it.
		/// </summary>
		private static void checkCreateNodes(XmlDocument doc, XmlNode parent, string xpath)
		{
			do
			{
				String[] parts = xpath.Trim('/').Split('/');
				// Split always returns at least one element, so First never throws. When the
				// remaining path is empty, the first part is empty and the loop ends.
				String primary = parts.First();
				//
				if (String.IsNullOrEmpty(primary))
				{
					break;
				}
				//
				XmlNode parentNext = parent.SelectSingleNode(primary) ?? parent.AppendChild(doc.CreateElement(primary));
				String xpathNext = String.Join("/", parts.Skip(1).ToArray());
				//
				parent = parentNext;
				xpath = xpathNext;
			}
			while (true);
		}
		#endregion
	}
	#endregion
}
