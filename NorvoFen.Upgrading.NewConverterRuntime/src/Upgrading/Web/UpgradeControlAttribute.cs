using System;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading.Web
{
	/// <summary>
	/// Upgrade-Control-Attribute
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, Inherited = false)]
	sealed internal class UpgradeControlAttribute : Attribute
	{
		/// <summary>
		/// Bei dieser Datenbankversion darf die Datenbank nur unter Vorbehalt aktualisiert werden.
		/// Die Aktualisierung ist aber dennoch möglich.
		/// </summary>
		public bool OnlyExecuteWithoutBackup { get; set; }
	}
}
