/*
 * Turns probe results into display rows: one ResultItem per app view, each holding image-and-text
 * detail items. When no probe ran, Prepare returns null rather than an empty array. An app that
 * meets the version, write and extension checks gets a single OK item. Otherwise it gets one error
 * item per failed check, in the order version, write folders, missing extensions.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Publishing.Requirements.Apps;
using NorvoFen.RuntimeBusinessLogic.Publishing.Requirements.Php;

namespace NorvoFen.RuntimeBusinessLogic.Publishing.Requirements.Testing
{
	public sealed class WebServerAvailableCapabilitiesResultUIFormatter
	{
		readonly IRuntimeBusinessLogicHost _host;
		readonly WebServerAvailableCapabilities _webServerAvailableCapabilities;

		public WebServerAvailableCapabilitiesResultUIFormatter(
			WebServerAvailableCapabilities webServerAvailableCapabilities, IRuntimeBusinessLogicHost host)
		{
			_webServerAvailableCapabilities = webServerAvailableCapabilities;
			_host = host;
		}

		public ResultItem[] Prepare()
		{
			if (_webServerAvailableCapabilities.HasTestedPhpServer)
			{
				List<ResultItem> result = new List<ResultItem>();
				foreach (WebServerAvailableAppCapability appCapability in _webServerAvailableCapabilities.AvailableAppCapabilities)
				{
					ResultItem resultItem = new ResultItem { Name = appCapability.AppName };
					List<ResultDetailItem> detailItems = new List<ResultDetailItem>();
					if (isEverthingOK(appCapability))
					{
						detailItems.Add(new ResultDetailItem { Image = ResourcesHolder.small_ok });
					}
					else
					{
						// The message shows the server version and the minimum cut to two
						// components, so a required 5.3.0 appears as "5.3".
						if (_webServerAvailableCapabilities.PhpServerVersion <
						    appCapability.RequiredAppCapability.PhpMinimumVersion)
						{
							detailItems.Add(
								new ResultDetailItem
								{
									Image = ResourcesHolder.small_error,
									Text =
										string.Format(Resources.PhpCheckResultFormatter_FormatHtml_Msg01,
										              _webServerAvailableCapabilities.PhpServerVersion,
										              appCapability.RequiredAppCapability.PhpMinimumVersion.ToString(2))
								});
						}
						// Being true already implies a non-empty folder list and a false write
						// flag, so the inner test always passes when reached.
						if (appCapability.HasMissingWritePermissions)
						{
							if ((appCapability.RequiredAppCapability.PhpWritePermissions != null) &&
							    (appCapability.RequiredAppCapability.PhpWritePermissions.Length > 0) &&
							    appCapability.HasMissingWritePermissions &&
							    (appCapability.RequiredAppCapability.PhpWritePermissions != null))
							{
								StringBuilder dirList = new StringBuilder();
								dirList.AppendLine(Resources.PhpCheckResultFormatter_FormatHtml_Msg03);
								foreach (WebServerPhpWritePermission writePermission in appCapability.RequiredAppCapability.PhpWritePermissions)
								{
									// HasWritePermission is all-or-nothing and false here, so
									// every folder is listed; for example, folders "cache" and
									// "upload" give the header line followed by "- cache" and "-
									// upload".
									if (!appCapability.HasWritePermission())
									{
										dirList.AppendLine(string.Format("- {0}", writePermission.Folder));
									}
								}
								// Trim drops the trailing newline left by AppendLine.
								detailItems.Add(new ResultDetailItem { Image = ResourcesHolder.small_error, Text = dirList.ToString().Trim() });
							}
						}
						// HasAllExtensions is false only when the required list is non-empty, so
						// the loop below always has names to walk.
						if (!appCapability.HasAllExtensions())
						{
							StringBuilder extList = new StringBuilder();
							extList.Append(Resources.PhpCheckResultFormatter_FormatHtml_Msg05 + " ");
							int missingCount = 0;
							// Missing names are joined with ", ", for example "gd, curl", after
							// the message text and a space.
							foreach (string ext in appCapability.RequiredAppCapability.PhpRequiredExtensions)
							{
								if (!appCapability.HasExtension(ext))
								{
									if (missingCount > 0)
									{
										extList.Append(", ");
									}
									extList.Append(ext);
									missingCount++;
								}
							}
							detailItems.Add(new ResultDetailItem { Image = ResourcesHolder.small_error, Text = extList.ToString().Trim() });
						}
					}
					resultItem.DetailItems = detailItems.ToArray();
					result.Add(resultItem);
				}
				return result.ToArray();
			}
			return null;
		}

		/// <summary>
		/// Passes when the server version meets the minimum, no write permission is missing, and
		/// all extensions exist. It does not check HasPhpInstalled, so with an empty minimum, 0.0
		/// passes.
		/// </summary>
		bool isEverthingOK(WebServerAvailableAppCapability capability)
		{
			if (_webServerAvailableCapabilities.PhpServerVersion >= capability.RequiredAppCapability.PhpMinimumVersion)
			{
				if (!capability.HasMissingWritePermissions ||
				    (capability.RequiredAppCapability.PhpWritePermissions == null) ||
				    (capability.RequiredAppCapability.PhpWritePermissions.Length <= 0))
				{
					return capability.HasAllExtensions();
				}
			}
			return false;
		}

		#region Nested type: ResultDetailItem

		/// <summary>
		/// One line of detail for an app row; Image and Text are set inside the assembly, and Tag
		/// and Tag2 are free for callers.
		/// </summary>
		public class ResultDetailItem
		{
			public Image Image { get; internal set; }

			public string Text { get; internal set; }

			public object Tag { get; set; }

			public object Tag2 { get; set; }
		}

		#endregion

		#region Nested type: ResultItem

		/// <summary>
		/// One row per app: the app name plus its detail items.
		/// </summary>
		public class ResultItem
		{
			public string Name { get; internal set; }

			public ResultDetailItem[] DetailItems { get; internal set; }

			public object Tag { get; set; }
		}

		#endregion
	}
}
