/*
 * Describes what one app needs from the server: PHP extensions, writable folders and a minimum PHP
 * version kept as raw text and parsed on each read.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Publishing.Requirements.Php;

namespace NorvoFen.RuntimeBusinessLogic.Publishing.Requirements.Apps
{
	public sealed class WebServerRequiredAppCapability
	{
		public string AppName { get; set; }

		public string[] PhpRequiredExtensions { get; internal set; }

		public WebServerPhpWritePermission[] PhpWritePermissions { get; internal set; }

		internal string PhpMinimumVersionRaw { private get; set; }

		public Version PhpMinimumVersion
		{
			get
			{
				// An empty raw value gives version 0.0, which any server version meets; non-empty
				// text goes straight to the Version constructor.
				if (!string.IsNullOrEmpty(PhpMinimumVersionRaw))
				{
					return new Version(PhpMinimumVersionRaw);
				}
				return new Version();
			}
		}
	}
}
