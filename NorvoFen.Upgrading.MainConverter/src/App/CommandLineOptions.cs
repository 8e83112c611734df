using CommandLine;

namespace NorvoFen.Upgrading.MainConverter.App
{
	/// <summary>
	/// Commandline Options.
	/// </summary>
	public sealed class CommandLineOptions
	{
		/// <summary>
		/// Pfad zum Web-Projekt-Ordner oder zum Web-Projekt.
		/// </summary>
		[Option('p', "path", Required = false, HelpText = "Pfad zum Web-Projekt-Ordner oder zur Web-Projekt-Datei.")]
		public string WebProjectFileOrFolderPath { get; set; }

		/// <summary>
		/// Alternativer Pfad zum Packaging-Ordner.
		/// </summary>
		[Option('a', "altpack", Required = false, HelpText = "Alternativer Pfad zum Packaging-Ordner.")]
		public string AlternativePackagingBaseFolderPath { get; set; }

		/// <summary>
		/// Ob am Ende vom Konvertiervorgang verschoben werden soll.
		/// </summary>
		[Option('n', "nomove", Required = false, HelpText = "Ob am Ende vom Konvertiervorgang verschoben werden soll.")]
		public string NoMoveBeforeAndAfterConverting { get; set; }

		/// <summary>
		/// Die Hauptversion. Z.B. "12.5.3.1"
		/// </summary>
		[Option('v', "version", Required = false, HelpText = "Die Hauptversion. Z.B. '12.5.3.1'.")]
		public string MainVersion { get; set; }

		/// <summary>
		/// Ob erzungenermaßen ein Major- oder Minor-Upgrade sein soll.
		/// </summary>
		[Option('m', "major-minor-upgrade", Required = false, HelpText = "Ob erzungenermaßen ein Major- oder Minor-Upgrade sein soll.")]
		public string MajorOrMinorUpgrade { get; set; }

		/// <summary>
		/// Pfad zu der XML-Eingabedatei.
		/// </summary>
		[Option('i', "input", Required = false, HelpText = "Pfad zu XML-Eingabedatei.")]
		public string InputFilePath { get; set; }

		/// <summary>
		/// Pfad zu der XML-Ausgabedatei (wird ggf. überschrieben falls vorhanden).
		/// </summary>
		[Option('o', "output", Required = false, HelpText = "Pfad zu XML-Ausgabedatei (wird ggf. überschrieben falls vorhanden).")]
		public string OutputFilePath { get; set; }

		/// <summary>
		/// Validierungsfehler ignorieren.
		/// </summary>
		[Option('x', "ignore-validation-errors", Required = false, HelpText = "Validierungsfehler ignorieren.")]
		public bool IgnoreValidationErrors { get; set; }

		/// <summary>
		/// Name des Skins (010 übergibt "light", wenn keiner gesetzt ist).
		/// </summary>
		[Option("skin", Required = false, HelpText = "Name des Skins.")]
		public string SkinName { get; set; }
	}
}
