/*
 * Turns the result of a PHP server check into an HTML fragment: a small style block, a heading,
 * and one green-tick or red-cross line for each finding. When no server was tested, it shows a
 * single failure line. When the capabilities object judges that the server meets every
 * requirement, it shows a single success line. Otherwise it compares the reported version, write
 * access and extensions with the requirements read by PhpRequiredCapabilities, lists the affected
 * folders or the missing extensions, and ends with a link to an online help command.
 */
using System;
using System.Text;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing.Testing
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
			var result = new StringBuilder();

			result.AppendLine(@"
				<style type=""text/css"">
					.red {
						color: red;
					}
					.green {
						color: green;
					}
				</style" + ">");

			// This heading line is written in every case, before any result line.
			result.AppendLine(String.Format(@"<p><b>{0}</b></p>", Resources.PhpCheckResultFormatter_FormatHtml_Msg08));

			if (_phpServerCapabilities.HasTestedPhpServer)
			{
				if (_phpServerCapabilities.GetFulfillsPhpRequirements(_host))
				{
					result.AppendLine(String.Format(@"<p class=""green"">&#x2713; {0}</p>",
					                                Resources.PhpCheckResultFormatter_FormatHtml_Msg09));
				}
				else
				{
					// Requirements are loaded only on this failure path, and their data is cached
					// statically after the first construction in the process.
					PhpRequiredCapabilities requiredCapabilities = new PhpRequiredCapabilities(_host);

					// Example: a minimum of "5.2" parses to Version 5.2, so a numeric server
					// version of 5.3 passes. With no configured minimum, the requirement is
					// Version 0.0.
					if (_phpServerCapabilities.NumericPhpServerVersion >= requiredCapabilities.MinimumPhpVersion)
					{
						result.AppendLine(String.Format(@"<p class=""green"">&#x2713; {0}</p>",
						                                _phpServerCapabilities.PhpServerVersion));
					}
					else
					{
						result.AppendLine(String.Format(@"<p class=""red"">&#x2718; {0}</p>",
						                                String.Format(
						                                              Resources.PhpCheckResultFormatter_FormatHtml_Msg01,
						                                              _phpServerCapabilities.PhpServerVersion,
						                                              requiredCapabilities.MinimumPhpVersion.ToString(2))));
					}

					if (_phpServerCapabilities.HasFileSystemWritePermissionsFromWithinPhp)
					{
						result.AppendLine(String.Format(@"<p class=""green"">&#x2713; {0}</p>",
						                                Resources.PhpCheckResultFormatter_FormatHtml_Msg02));
					}
					else
					{
						result.AppendLine(String.Format(@"<p class=""red"">&#x2718; {0}</p>",
						                                Resources.PhpCheckResultFormatter_FormatHtml_Msg03));
						result.AppendLine("<ul>");
						// The check gives one yes/no answer for write access, so every required
						// folder is listed, not just the failing ones.
						foreach (PhpWritePermission permission in requiredCapabilities.WritePermissions)
						{
							result.AppendLine(String.Format(@"<li class=""red"">{0}</li>", permission.Folder));
						}
						result.AppendLine("</ul>");
					}

					if (_phpServerCapabilities.HasAllExtensions(_host))
					{
						result.AppendLine(String.Format(@"<p class=""green"">&#x2713; {0}</p>",
						                                Resources.PhpCheckResultFormatter_FormatHtml_Msg04));
					}
					else
					{
						result.AppendLine(String.Format(@"<p class=""red"">&#x2718; {0}</p>",
						                                Resources.PhpCheckResultFormatter_FormatHtml_Msg05));
						result.AppendLine("<ul>");
						// Unlike the folder list, this list holds only the extensions the server
						// lacks.
						foreach (string extension in requiredCapabilities.RequiredExtensions)
						{
							if (!_phpServerCapabilities.HasExtension(extension))
							{
								result.AppendLine(String.Format(@"<li class=""red"">{0}</li>", extension));
							}
						}
						result.AppendLine("</ul>");
					}
					// The link target is a host-provided command URL whose parameters the host
					// expands.
					result.AppendLine(String.Format(@"<p><a href=""{0}"" target=""_blank"">{1}</p>",
					                                _host.HighLevelExpandParameters(_host.GetOnlineCommandUrl("PhpCapabilities")),
					                                Resources.PhpCheckResultFormatter_FormatHtml_Msg06));
				}
			}
			else
			{
				result.AppendLine(String.Format(@"<p class=""red"">&#x2718; {0}</p>",
				                                Resources.PhpCheckResultFormatter_FormatHtml_Msg07));
			}
 
			return result.ToString();
		}
	}
}
