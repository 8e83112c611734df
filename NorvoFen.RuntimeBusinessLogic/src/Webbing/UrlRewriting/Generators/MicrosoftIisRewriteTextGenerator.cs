/*
 * Generates the IIS URL Rewrite part of a web.config as text. DoGetFullRewriteText builds an XML
 * tree from the top down: httpErrors handling for 404, then a rules list. Custom rule markup from
 * two project attributes is added before the generated redirect rules. doAppendOneRule emits one
 * named match/action rule per kept entry, and makeRedirectType maps its HTTP code. Generated rules
 * are named "NorvoFen rule N", the same text the merger searches for when it replaces rules.
 * StartMagic and EndMagic supply marker strings to the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.UrlRewriting.Mergers;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.UrlRewriting.Generators
{
	#region internal sealed class MicrosoftIisRewriteTextGenerator : BaseRewriteTextGenerator
	internal sealed class MicrosoftIisRewriteTextGenerator : BaseRewriteTextGenerator
	{
		#region public MicrosoftIisRewriteTextGenerator(WebProject webProject, WebPage scopePage, Layout templateProject)
		public MicrosoftIisRewriteTextGenerator(WebProject webProject, WebPage scopePage, Layout templateProject)
			: base(webProject, scopePage, templateProject)
		{
		}
		#endregion
		#region public override string StartMagic
		public override string StartMagic
		{
			// Both markers are XML comments, so they can sit inside a web.config without changing
			// its configuration.
			get { return "<!-- {{ZPRWMODSTART}} NorvoFen Rewrite start. -->"; }
		}
		#endregion
		#region public override string EndMagic
		public override string EndMagic
		{
			get { return "<!-- {{ZPRWMODEND}} NorvoFen Rewrite end. -->"; }
		}
		#endregion
		#region protected override string DoGetFullRewriteText(IEnumerable<RawRewriteInfo> infos)
		/// <summary>
		/// Builds a complete web.config fragment: 404 handling that redirects to the site's 404
		/// page, then the custom rules, then one redirect rule per distinct entry in infos whose
		/// source and target differ.
		/// </summary>
		protected override string DoGetFullRewriteText(IEnumerable<RawRewriteInfo> infos)
		{
			XmlDocument doc = XmlHelper.CreateDocument(Encoding.UTF8);
			//
			XmlElement configurationElem = doc.CreateElement("configuration");
			doc.AppendChild(configurationElem);
			//
			XmlElement systemWebServerElem = doc.CreateElement("system.webServer");
			configurationElem.AppendChild(systemWebServerElem);
			//
			XmlElement httpErrorsElem = doc.CreateElement("httpErrors");
			systemWebServerElem.AppendChild(httpErrorsElem);
			//
			XmlElement removeElem = doc.CreateElement("remove");
			httpErrorsElem.AppendChild(removeElem);
			appendAttribute(removeElem, "statusCode", "404");
			appendAttribute(removeElem, "subStatusCode", "-1");
			//
			XmlElement errorElem = doc.CreateElement("error");
			httpErrorsElem.AppendChild(errorElem);
			appendAttribute(errorElem, "statusCode", "404");
			appendAttribute(errorElem, "responseMode", "Redirect");
			appendAttribute(errorElem, "subStatusCode", "-1");
			// The 404 target goes through MakeFullUrl, the same conversion that is applied to
			// redirect targets.
			appendAttribute(errorElem, "path", MakeFullUrl(Get404Url()));
			//
			XmlElement rewriteElem = doc.CreateElement("rewrite");
			systemWebServerElem.AppendChild(rewriteElem);
			//
			XmlElement rulesElem = doc.CreateElement("rules");
			// Custom rules are appended before the generated ones. IIS evaluates rules in order
			// and each generated rule stops processing on a match, so placing the custom rules
			// first lets them be evaluated before any redirect ends the chain.
			rewriteElem.AppendChild(rulesElem);
			//
			doAppendCustomRule(rulesElem);
			//
			Int32 i = 0;
			// The key joins UrlFrom and UrlTo with a newline. For example, two entries "/a" to
			// "/b" yield one rule, and "/a" to "/a" yields none.
			HashSet<String> seenPairs = new HashSet<String>();
			//
			foreach (RawRewriteInfo info in infos)
			{
				if (String.Equals(info.UrlFrom, info.UrlTo) || !seenPairs.Add(info.UrlFrom + "\n" + info.UrlTo))
				{
					continue;
				}
				// i counts only the rules actually emitted, so the names run 1, 2, 3 with no gaps
				// for skipped entries.
				doAppendOneRule(rulesElem, info, i);
				i++;
			}
			//
			return ProducerXmlExtensions.Beautify(doc);
		}
		#endregion
		#region private static void appendAttribute(XmlElement node, String name, String value)
		private static void appendAttribute(XmlElement node, String name, String value)
		{
			// Attributes are created through the owner document. For an element without one,
			// nothing is appended and no error is raised.
			if (node.OwnerDocument != null)
			{
				XmlAttribute xmlAttribute = node.OwnerDocument.CreateAttribute(name);
				xmlAttribute.InnerText = value;
				node.Attributes.Append(xmlAttribute);
			}
		}
		#endregion
		#region private void doAppendCustomRule(XmlNode rulesNode)
		private void doAppendCustomRule(XmlNode rulesNode)
		{
			XmlDocument doc = rulesNode.OwnerDocument;
			if (doc != null)
			{
				// Both attribute names are read in this order. A null, empty or whitespace-only
				// value is skipped.
				foreach (String customRuleName in new[] { "rewrite-additional-rules", "rewrite-additional-rules-internal" })
				{
					String customRule = GetAttribute(customRuleName);
					if (customRule != null)
					{
						customRule = customRule.Trim();
					}
					//
					if (!String.IsNullOrEmpty(customRule))
					{
						XmlDocumentFragment fragment = doc.CreateDocumentFragment();
						// Setting InnerXml parses the text, so each attribute must hold
						// well-formed rule markup or an XmlException propagates out of the
						// generation.
						fragment.InnerXml = customRule;
						rulesNode.AppendChild(fragment);
					}
				}
			}
		}
		#endregion
		#region private void doAppendOneRule(XmlNode rulesNode, RawRewriteInfo info, int index)
		private void doAppendOneRule(XmlNode rulesNode, RawRewriteInfo info, int index)
		{
			XmlDocument doc = rulesNode.OwnerDocument;
			if (doc != null)
			{
				XmlElement ruleElem = doc.CreateElement("rule");
				rulesNode.AppendChild(ruleElem);
				//
				String ruleName = String.Format("NorvoFen rule {0}", index + 1);
				appendAttribute(ruleElem, "name", ruleName);
				// stopProcessing set to true ends rule evaluation once this rule has matched.
				appendAttribute(ruleElem, "stopProcessing", "true");
				//
				XmlElement matchElem = doc.CreateElement("match");
				// The source URL is adjusted with SetForwardSlashBegin(..., false), escaped by
				// EscapeUrlForRegex and wrapped in ^ and $. The pattern therefore matches only the
				// whole URL, not a substring of it.
				ruleElem.AppendChild(matchElem);
				//
				appendAttribute(matchElem, "url", "^" + EscapeUrlForRegex(ZlpPathHelper.SetForwardSlashBegin(info.UrlFrom, false)) + "$");
				//
				XmlElement actionElem = doc.CreateElement("action");
				ruleElem.AppendChild(actionElem);
				//
				appendAttribute(actionElem, "type", "Redirect");
				appendAttribute(actionElem, "url", MakeFullUrl(info.UrlTo));
				// The rule element is already appended when makeRedirectType runs, but an
				// unsupported code still throws and abandons the whole document.
				appendAttribute(actionElem, "redirectType", makeRedirectType(info.HttpCode));
			}
		}
		#endregion
		#region private static String makeRedirectType(Int32 httpCode)
		private static String makeRedirectType(Int32 httpCode)
		{
			// 301 maps to Permanent and 302 to Temporary. Any other code, including 0, throws
			// ArgumentOutOfRangeException out of DoGetFullRewriteText.
			switch (httpCode)
			{
				case 301:
					return "Permanent";
				case 302:
					return "Temporary";
				default:
					throw new ArgumentOutOfRangeException("httpCode");
			}
		}
		#endregion
	}
	#endregion
}
