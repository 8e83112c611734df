/*
 * Turns rewrite pairs into Apache configuration text: an ErrorDocument line for the 404 page, then
 * a mod_rewrite block with one RewriteRule redirect per written pair. DoGetFullRewriteText owns
 * the output builder and a set of seen pair hashes, and passes both to doAppendOneRule for each
 * pair, which either skips the pair or writes its rule.
 */
using System.Collections.Generic;
using System.Text;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UrlRewriting.Generators {
	internal sealed class ApacheRewriteTextGenerator :
		BaseRewriteTextGenerator {

		#region Construction / destruction

		public ApacheRewriteTextGenerator(
			IRuntimeBusinessLogicHost host,
			WebProject webProject, WebPage scopePage,
			TemplateProject templateProject) :
			base(host, webProject, scopePage, templateProject) {
		}

		#endregion

		#region BaseRewriteTextGenerator Members

		public override string StartMagic {
			get {
				// Prefixed with # so Apache reads the marker as a comment line.
				return string.Format("# {0}", RawStartMagic);
			}
		}

		public override string EndMagic {
			get {
				return string.Format("# {0}", RawEndMagic);
			}
		}

		protected override string DoGetFullRewriteText(RawRewriteInfo[] infos) {
			var sb = new StringBuilder();

			sb.AppendLine(string.Format("ErrorDocument 404 {0}",
				MakeFullUrlWithoutServer(Get404Url() ?? string.Empty)));

			sb.AppendLine();
			sb.AppendLine(@"<IfModule mod_rewrite.c>");
			sb.AppendLine();
			sb.AppendLine("RewriteEngine On");

			var d = new HashSet<int>();

			{
				// index counts only written rules, so the numbers stay consecutive: the pairs
				// A->B, A->A, A->B, C->D give rules 1 and 2.
				int index = 0;
				foreach (var info in infos) {
					bool processed = doAppendOneRule(sb, info, index, d);
					if (processed) {
						index++;
					}
				}
			}

			sb.AppendLine("</IfModule>");

			return sb.ToString();

		}

		#endregion

		#region Auxiliary methods

		bool doAppendOneRule(StringBuilder sb, RawRewriteInfo info, int index, ICollection<int> processed) {
			// A pair whose source equals its target would redirect to itself, so the caller gets
			// false and does not advance the rule number.
			if (info.UrlFrom == info.UrlTo) {
				return false;
			}
			int hc = (info.UrlFrom + info.UrlTo).GetHashCode();
			if (processed.Contains(hc)) {
				return false;
			}
			sb.AppendLine(string.Format(
				"RewriteRule ^{0}$ {1} [R={2}] # NorvoFen rule {3}.",
				EscapeUrlForRegex(ZlpPathHelper.SetForwardSlashBegin(info.UrlFrom, false)),
				MakeFullUrl(info.UrlTo),
				makeRedirectType(info.HttpCode),
				index + 1
			));
			processed.Add(hc);
			return true;
		}

		/// <summary>
		/// Any code other than 301 or 302 throws, which ends the whole text build; pairs that were
		/// skipped earlier never reach this method.
		/// </summary>
		static string makeRedirectType(int httpCode) {
			switch (httpCode) {
				case 301:
					return "301";
				case 302:
					return "302";
				default:
					throw new System.ArgumentOutOfRangeException("httpCode");
			}
		}

		#endregion
	}
} // namespace
