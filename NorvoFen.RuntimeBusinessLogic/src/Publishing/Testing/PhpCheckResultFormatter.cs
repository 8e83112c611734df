/*
 * Builds an HTML fragment that reports whether a tested PHP server meets the configured
 * requirements. It always starts with a style block that defines red and green classes, followed
 * by a bold heading. If no server was tested, a single red cross line follows. If the server
 * passes everything, a single green tick line follows. Otherwise each check (version, write
 * permissions, extensions) gets its own tick or cross line, and a help link closes the fragment.
 * The required values come from PhpRequiredCapabilities, and the host supplies the requirement
 * check and the link.
 */
#region

using System;
using System.Text;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Properties;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Publishing.Testing
{
	public sealed class PhpCheckResultFormatter
	{
		private readonly IRuntimeBusinessLogicHost _host;
		private readonly PhpServerCapabilities _phpServerCapabilities;

		public PhpCheckResultFormatter(PhpServerCapabilities phpServerCapabilities, IRuntimeBusinessLogicHost host)
		{
			_phpServerCapabilities = phpServerCapabilities;
			_host = host;
		}

		public string FormatHtml()
		{
			var sb = new StringBuilder();

			sb.AppendLine(
				@"
				<style type=""text/css"">
					.red {
						color: red;
					}
					.green {
						color: green;
					}
				</style>");

			sb.AppendLine(String.Format("<p><b>{0}</b></p>", Resources.PhpCheckResultFormatter_FormatHtml_Msg08));

			if (_phpServerCapabilities.HasTestedPhpServer)
			{
				// When every requirement is met, only the summary line is written and the
				// per-check details below are skipped.
				if (_phpServerCapabilities.GetFulfillsPhpRequirements(this._host))
				{
					sb.AppendLine(String.Format(@"<p class=""green"">&#x2713; {0}</p>", Resources.PhpCheckResultFormatter_FormatHtml_Msg09));
				}
				else
				{
					// The requirement values are read from static fields that were loaded once per
					// process, so building this object again is cheap.
					var phpServerRequiredCapabilities = new PhpRequiredCapabilities(this._host);

					// For example, server 5.6 against minimum 7.1 gives a red line that shows 7.1
					// through ToString(2), meaning major.minor only. With no minimum configured
					// the minimum is 0.0, so any version passes.
					if (_phpServerCapabilities.NumericPhpServerVersion >= phpServerRequiredCapabilities.MinimumPhpVersion)
					{
						sb.AppendLine(String.Format(@"<p class=""green"">&#x2713; {0}</p>", _phpServerCapabilities.PhpServerVersion));
					}
					else
					{
						sb.AppendLine(String.Format(@"<p class=""red"">&#x2718; {0}</p>",
													String.Format(Resources.PhpCheckResultFormatter_FormatHtml_Msg01, _phpServerCapabilities.PhpServerVersion,
																  phpServerRequiredCapabilities.MinimumPhpVersion.ToString(2))));
					}

					if (_phpServerCapabilities.HasFileSystemWritePermissionsFromWithinPhp)
					{
						sb.AppendLine(String.Format(@"<p class=""green"">&#x2713; {0}</p>", Resources.PhpCheckResultFormatter_FormatHtml_Msg02));
					}
					else
					{
						sb.AppendLine(String.Format(@"<p class=""red"">&#x2718; {0}</p>", Resources.PhpCheckResultFormatter_FormatHtml_Msg03));

						sb.AppendLine("<ul>");

						// Every required folder is listed, not just the ones that failed, because
						// the capabilities expose no per-folder result.
						foreach (var phpWritePermission in phpServerRequiredCapabilities.WritePermissions)
						{
							sb.AppendLine(String.Format(@"<li class=""red"">{0}</li>", phpWritePermission.Folder));
						}

						sb.AppendLine("</ul>");
					}

					if (_phpServerCapabilities.HasAllExtensions(this._host))
					{
						sb.AppendLine(String.Format(@"<p class=""green"">&#x2713; {0}</p>", Resources.PhpCheckResultFormatter_FormatHtml_Msg04));
					}
					else
					{
						sb.AppendLine(String.Format(@"<p class=""red"">&#x2718; {0}</p>", Resources.PhpCheckResultFormatter_FormatHtml_Msg05));

						sb.AppendLine("<ul>");

						foreach (var requiredExtension in phpServerRequiredCapabilities.RequiredExtensions)
						{
							// Only the missing extensions are listed, unlike the folder list
							// above.
							if (!_phpServerCapabilities.HasExtension(requiredExtension))
							{
								sb.AppendLine(String.Format(@"<li class=""red"">{0}</li>", requiredExtension));
							}
						}

						sb.AppendLine("</ul>");
					}

					// The link points to the host's online command URL for "PhpCapabilities",
					// after the host has expanded its parameters.
					sb.AppendLine(String.Format(@"<p><a href=""{0}"" target=""_blank"">{1}</a></p>",
												_host.HighLevelExpandParameters(this._host.GetOnlineCommandUrl("PhpCapabilities")),
												Resources.PhpCheckResultFormatter_FormatHtml_Msg06));
				}
			}
			else
			{
				sb.AppendLine(String.Format(@"<p class=""red"">&#x2718; {0}</p>", Resources.PhpCheckResultFormatter_FormatHtml_Msg07));
			}

			return sb.ToString();
		}
	}
}
