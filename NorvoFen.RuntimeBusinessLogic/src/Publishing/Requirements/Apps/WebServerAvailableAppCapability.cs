/*
 * Checks one app's PHP requirements against the server facts held by its owning
 * WebServerAvailableCapabilities. Every check reads the owner's properties live rather than
 * copying them, so answers change whenever the owner is loaded from XML, parsed or copied into.
 * Write permission is judged from the owner's single write flag, not per folder.
 */
using System;
using System.Linq;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Publishing.Requirements.Testing;

namespace NorvoFen.RuntimeBusinessLogic.Publishing.Requirements.Apps
{
	public sealed class WebServerAvailableAppCapability
	{
		readonly WebServerAvailableCapabilities _owner;

		public WebServerAvailableAppCapability(string appName, WebServerAvailableCapabilities owner, WebServerRequiredAppCapability requiredAppCapability)
		{
			AppName = appName;
			_owner = owner;
			RequiredAppCapability = requiredAppCapability;
		}

		public string AppName { get; private set; }

		public bool HasMissingWritePermissions
		{
			get
			{
				// True only when the app lists at least one write folder and the owner's one write
				// flag is false.
				return RequiredAppCapability.PhpWritePermissions.Length > 0 &&
				       !_owner.HasFileSystemWritePermissionsFromWithinPhp;
			}
		}

		public WebServerRequiredAppCapability RequiredAppCapability { get; private set; }

		public bool GetFulfillsPhpRequirements(IRuntimeBusinessLogicHost host)
		{
			WebServerRequiredAppCapability requiredAppCapability = RequiredAppCapability;

			// All five conditions must hold and evaluation stops at the first failure; for
			// example, server 5.6 against a required 5.3 passes, while an unparsed server version
			// of 0.0 fails any nonzero minimum.
			return _owner.HasTestedPhpServer &&
			       _owner.HasPhpInstalled &&
			       _owner.PhpServerVersion >= requiredAppCapability.PhpMinimumVersion &&
			       _owner.HasFileSystemWritePermissionsFromWithinPhp &&
			       HasAllExtensions();
		}

		public bool HasAllExtensions()
		{
			WebServerRequiredAppCapability requiredAppCapability =
				RequiredAppCapability;
			// A null or empty required list counts as satisfied.
			return requiredAppCapability.PhpRequiredExtensions == null ||
			       requiredAppCapability.PhpRequiredExtensions.Length <= 0 ||
			       requiredAppCapability.PhpRequiredExtensions.All(HasExtension);
		}

		internal bool HasExtension(string extension)
		{
			// Names match case-insensitively under the invariant culture; if the server reported
			// no extensions, every lookup is false.
			return _owner.PhpExtensions != null &&
			       _owner.PhpExtensions.Length > 0 &&
			       _owner.PhpExtensions.Any(e => string.Compare(e, extension, StringComparison.InvariantCultureIgnoreCase) == 0);
		}

		public bool HasWritePermission()
		{
			// Each folder is answered by the owner, which ignores the folder and returns its one
			// write flag, so this is all-or-nothing.
			return RequiredAppCapability.PhpWritePermissions.All(wp => _owner.HasWritePermission(wp));
		}
	}
}
