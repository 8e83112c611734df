/*
 * Builds the same redirect set as IIS web.config XML. The configuration/system.webServer tree has
 * an httpErrors section that sends 404s to the project's 404 page and a rewrite/rules section with
 * one redirect rule per distinct pair. DoGetFullRewriteText creates the document and the top
 * elements, filters and numbers the pairs, and hands each one to doAppendOneRule, which adds a
 * rule element under the shared rules node. All nodes come from the one document, so
 * appendAttribute and doAppendOneRule reach it through OwnerDocument.
 */
using System.Text;
using System.Xml;
using ZetaLongPaths;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UrlRewriting.Mergers;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UrlRewriting.Generators {
	internal sealed class MicrosoftIisRewriteTextGenerator :
		BaseRewriteTextGenerator {

		#region Construction / destruction

		public MicrosoftIisRewriteTextGenerator(
			IRuntimeBusinessLogicHost host,
			WebProject webProject, WebPage scopePage,
			TemplateProject templateProject) :
			base(host, webProject, scopePage, templateProject) {
		}

		#endregion

		#region BaseRewriteTextGenerator Members

		public override string StartMagic {
			get {
				// Wrapped as an XML comment so the marker can sit inside the config file.
				return string.Format("<!-- {0} -->", RawStartMagic);
			}
		}

		public override string EndMagic {
			get {
				return string.Format("<!-- {0} -->", RawEndMagic);
			}
		}

		protected override string DoGetFullRewriteText(RawRewriteInfo[] infos) {
			var xmldoc = XmlHelper.CreateDocument(Encoding.UTF8);

			//<configuration>
			//	<system.webServer>

			var configurationElem = xmldoc.CreateElement("configuration");
			xmldoc.AppendChild(configurationElem);

			var systemWebServerElem = xmldoc.CreateElement("system.webServer");
			configurationElem.AppendChild(systemWebServerElem);


			//		<httpErrors>
			//			<remove statusCode = "404" subStatusCode = ""-1""/>

			var httpErrorsElem = xmldoc.CreateElement("httpErrors");
			systemWebServerElem.AppendChild(httpErrorsElem);

			// Removing any inherited 404 entry first keeps the added error entry from clashing
			// with one from a parent configuration; subStatusCode -1 covers every sub-status.
			var removeElem = xmldoc.CreateElement("remove");
			httpErrorsElem.AppendChild(removeElem);

			appendAttribute(removeElem, "statusCode", "404");
			appendAttribute(removeElem, "subStatusCode", "-1");


			//			<!-- a custom 404.html -->
			//			<error statusCode = "404" responseMode="Redirect" subStatusCode = "-1" path="/404.html"/>
			var addElem = xmldoc.CreateElement("error");
			httpErrorsElem.AppendChild(addElem);

			appendAttribute(addElem, "statusCode", "404");
			// Redirect mode sends the client to the 404 page URL instead of serving that page's
			// content in place.
			appendAttribute(addElem, "responseMode", "Redirect");
			appendAttribute(addElem, "subStatusCode", "-1");
			appendAttribute(addElem, "path", MakeFullUrl(Get404Url()));


			//		</httpErrors>
			//		<rewrite>
			//			<rules>
			//				<rule name = "NorvoFen rule 1" stopProcessing = "true" >
			//					<match url= "^test2.html$" />
			//					<action type= "Redirect" url="/18.html" redirectType="Permanent" />
			//				</rule>
			//			</rules>
			//		</rewrite>
			//	</system.webServer>
			//</configuration>

			var rewriteElem = xmldoc.CreateElement("rewrite");
			systemWebServerElem.AppendChild(rewriteElem);

			var rulesElem = xmldoc.CreateElement("rules");
			rewriteElem.AppendChild(rulesElem);

			// As in the Apache generator, pairs with equal source and target (a redirect loop) and
			// repeated pairs get no rule and no number.
			var done = new System.Collections.Generic.HashSet<string>();
			int idx = 0;
			foreach (var info in infos) {
				// The newline separator keeps pairs such as ab->c and a->bc apart in the key. Add
				// returns false for a repeat, and the equal-pair test short-circuits, so such
				// pairs are never stored.
				if (info.UrlFrom == info.UrlTo || !done.Add(info.UrlFrom + "\n" + info.UrlTo)) {
					continue;
				}
				doAppendOneRule(rulesElem, info, idx);
				idx++;
			}

			return xmldoc.Beautify();
		}

		#endregion

		#region Auxiliary methods

		/// <summary>
		/// Creates the attribute through the element's owning document; an element with no owner
		/// gets no attribute.
		/// </summary>
		static void appendAttribute(XmlElement node, string name, string value) {
			var doc = node.OwnerDocument;
			if (doc != null) {
				var attr = doc.CreateAttribute(name);
				attr.InnerText = value;
				node.Attributes.Append(attr);
			}
		}

		void doAppendOneRule(XmlNode rulesNode, RawRewriteInfo info, int index) {
			var doc = rulesNode.OwnerDocument;
			if (doc != null) {
				//				<rule name = "NorvoFen rule 1" stopProcessing = "true" >
				//					<match url= "^test2.html$" />
				//					<action type= "Redirect" url="/18.html" redirectType="Permanent" />
				//				</rule>

				var ruleElem = doc.CreateElement("rule");
				rulesNode.AppendChild(ruleElem);

				appendAttribute(ruleElem, "name", string.Format("NorvoFen rule {0}", index + 1));
				// stopProcessing makes IIS stop at the first matching rule, so when one source
				// appears with different targets, the lower-numbered rule wins.
				appendAttribute(ruleElem, "stopProcessing", "true");


				var matchElem = doc.CreateElement("match");
				ruleElem.AppendChild(matchElem);

				// The pattern is anchored at both ends so only the whole path matches. The source
				// is escaped for regex after SetForwardSlashBegin is called with false.
				appendAttribute(matchElem, "url", string.Format("^{0}$",
					EscapeUrlForRegex(ZlpPathHelper.SetForwardSlashBegin(info.UrlFrom, false))));


				var actionElem = doc.CreateElement("action");
				ruleElem.AppendChild(actionElem);

				appendAttribute(actionElem, "type", "Redirect");
				appendAttribute(actionElem, "url", MakeFullUrl(info.UrlTo));
				appendAttribute(actionElem, "redirectType", makeRedirectType(info.HttpCode));
			}
		}

		/// <summary>
		/// Maps 301 to Permanent and 302 to Temporary; any other code throws and aborts the whole
		/// document.
		/// </summary>
		static string makeRedirectType(int httpCode) {
			switch (httpCode) {
				case 301:
					return "Permanent";
				case 302:
					return "Temporary";
				default:
					throw new System.ArgumentOutOfRangeException("httpCode");
			}
		}

		#endregion
	}
} // namespace
