/*
 * Holds the apps whose requirements a server is checked against, and flattens their write folders
 * into one array.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.Publishing.Requirements.Apps;
using NorvoFen.RuntimeBusinessLogic.Publishing.Requirements.Php;

namespace NorvoFen.RuntimeBusinessLogic.Publishing.Requirements.Testing
{
	public sealed class WebServerRequiredCapabilities
	{
		public WebServerRequiredCapabilities()
		{
			AppCapabilities = new WebServerRequiredAppCapabilityCollection();
		}

		public WebServerRequiredAppCapabilityCollection AppCapabilities { get; private set; }

		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity",
			Justification = "Reviewed.")]
		public WebServerPhpWritePermission[] PhpWritePermissions
		{
			get
			{
				// Built fresh on each read, in app order. Apps with a null list are skipped and
				// duplicates are kept, so two apps both needing "cache" yield it twice.
				var result = new System.Collections.Generic.List<WebServerPhpWritePermission>();
				foreach (
					WebServerRequiredAppCapability rac in
						AppCapabilities.Where(t => t.PhpWritePermissions != null))
				{
					result.AddRange(rac.PhpWritePermissions);
				}
				return result.ToArray();
			}
		}
	}
}
