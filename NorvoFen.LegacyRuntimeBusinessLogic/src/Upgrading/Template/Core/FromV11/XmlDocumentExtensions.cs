// Missing helper of this part, written from its caller (TemplateProjectUpgradeHelper), in the shape of 006's copy: visits every node of a document.
using System;
using System.Xml;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Template.Core.FromV11
{
	public static class XmlDocumentExtensions
	{
		/// <summary>
		/// Depth-first, parent before children.
		/// </summary>
		public static void IterateThroughAllNodes(this XmlDocument doc, Action<XmlNode> elementVisitor)
		{
			foreach (XmlNode childNode in doc.ChildNodes)
				iterateNode(childNode, elementVisitor);
		}

		private static void iterateNode(XmlNode node, Action<XmlNode> elementVisitor)
		{
			elementVisitor(node);
			foreach (XmlNode child in node.ChildNodes)
				iterateNode(child, elementVisitor);
		}
	}
}
