/*
 * Runs one project conversion. Any existing destination folder is recycled, a fixed set of upgrade
 * options is built, and the options are handed to WebProjectUpgrader.CheckPerformConvert. The
 * converter executable comes from appSettings or from a MainConverter subfolder next to the
 * running exe. The source version is read from the source project's settings. Afterwards each
 * non-empty part of the result is written through the input's log callback, followed by a failure
 * or success summary.
 */
namespace NorvoFen.DevConverter.Processing;

using System;
using System.Collections.Generic;
using NorvoFen.Upgrading.ClientLibrary.Converter.Information;
using NorvoFen.Upgrading.NewConverterRuntime.Webbing;
using ZetaLongPaths;
using System.IO;
using NorvoFen.Upgrading.ClientLibrary.Converter.Core;
using System.Diagnostics;
using System.Reflection;
using System.Configuration;
using NorvoFen.Upgrading.NewConverterRuntime;
using WebProjectUpgrader = NorvoFen.Upgrading.ClientLibrary.Converter.Core.WebProjectUpgrader;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.AppVersion;

internal static class Processor
{
	public static ProcessingResult Process(ProcessingInput input)
	{
		ProcessingResult result = new ProcessingResult();

		// The outcome is only logged, so the returned result stays empty whether conversion
		// succeeded or not.
		doConversion(input);

		return result;
	}

	private static void doConversion(ProcessingInput input)
	{
		// The converter starts with no destination folder; old content stays recoverable from the
		// recycle bin instead of being deleted.
		if (new ZlpDirectoryInfo(input.DestinationFolderPath).Exists) { new ZlpDirectoryInfo(input.DestinationFolderPath).MoveToRecycleBin(); }

		PerformConvertInputParameter performConvertInput = new PerformConvertInputParameter
		{
			EntryAssemblyFilePath = exeFilePath,
			MainVersion = entryAssemblyVersion,
			ParentProcessID = System.Diagnostics.Process.GetCurrentProcess().Id,
			ParentWindowHandle = input.ParentWindowHandle,
			WebProjectFileOrFolderPath = input.SourceFolderPath,
			DestinationProjectBaseFolderPath = input.DestinationFolderPath,

			// defaults optimized for upgrades with converter
			Force = true,
			IsMajorVersionUpgrade = true,
			KeepTemporaryProjectOnError = true,
			IgnoreValidationErrors = true,
			MajorUpgradeFromVersion = getMajorUpgradeFromVersion(input.SourceFolderPath),
			ShowUI = true,
			RebuildAtTheEnd = false,
			Validate = false,
			DisableCheckForAllowedLayout = true,
			UseTemplateAsLayoutIfNoLayout = true,
			NoCreateOrDeleteVariantIfNotPresent = true,
			ForceStartBackup = true,
			ForceRealWebProjectBaseFolder = true,
			CheckRenameLocalWidgetReferences = true,
			KeepTemporarySerializedFiles = ConvertHelper.ToBoolean(ConfigurationManager.AppSettings["upgradeConverter.keepTemporarySerializedFiles"]),
		};

		// The result's arrays may be null; makeExceptions, makeIgnoredValidationExceptions and
		// AsString all turn null into empty text.
		PerformConvertResultParameter extResult = WebProjectUpgrader.CheckPerformConvert(performConvertInput);

		input.LogLine.LogLine();

		logIntelli(input, "Ausnahmen", makeExceptions(extResult).AsString());
		logIntelli(input, "Ignorierte Validierungs-Ausnahmen", makeIgnoredValidationExceptions(extResult).AsString());
		logIntelli(input, "Protokolldateien", extResult.AdditionalFilesToSendDuringProjectReporting.AsString());
		logIntelli(input, "Infos", extResult.Infos.AsString());
		logIntelli(input, "Warnungen", extResult.Warnings.AsString());
		logIntelli(input, "Fehler", extResult.Errors.AsString());

		// Only errors or exceptions count as failure; warnings, infos and ignored validation
		// exceptions do not, and the early return skips the success block.
		if (isError(extResult))
		{
			input.LogLine.LogLine();
			input.LogLine.LogLine();

			input.LogLine.LogLine("----------------------------------");
			input.LogLine.LogLine();

			input.LogLine.LogLine("Mit Fehlern konvertiert.");
			input.LogLine.LogLine();
			input.LogLine.LogLine("Bitte überprüfen Sie die Fehlermeldungen und starten Sie erneut.");
			input.LogLine.LogLine();

			input.LogLine.LogLine("----------------------------------");
			input.LogLine.LogLine();

			return;
		}

		input.LogLine.LogLine();
		input.LogLine.LogLine();

		input.LogLine.LogLine("----------------------------------");
		input.LogLine.LogLine();

		input.LogLine.LogLine("Erfolgreich konvertiert.");
		input.LogLine.LogLine();

		input.LogLine.LogLine("Erstellt im Ordner: {0}", input.DestinationFolderPath);
		input.LogLine.LogLine();

		input.LogLine.LogLine("Nächste Schritte: ");
		input.LogLine.LogLine();

		input.LogLine.LogLine(" - Öffnen Sie das Projekt in NorvoFen.");
		input.LogLine.LogLine(" - Korrigieren Sie sukzessive Render-Skripting-Fehler.");
		input.LogLine.LogLine();

		input.LogLine.LogLine("----------------------------------");
		input.LogLine.LogLine();
	}

	private static int getMajorUpgradeFromVersion(string sourceFolderPath)
	{
		WebProjectDynamicSettingsHelper dynamicSettings = new WebProjectDynamicSettingsHelper(sourceFolderPath);

		// The project's "DatabaseVersion" setting, converted to an int, becomes
		// MajorUpgradeFromVersion.
		string type = dynamicSettings.GetValue("DatabaseVersion");
		int result = ConvertHelper.ToInt32(type);

		return result;
	}

	private static bool isError(PerformConvertResultParameter extResult)
	{
		// Null and zero-length arrays are both treated as having nothing.
		return (extResult.Errors != null && extResult.Errors.Length > 0) ||
			(extResult.Exceptions != null && extResult.Exceptions.Length > 0);
	}

	private static void logIntelli(ProcessingInput input, string name, string value)
	{
		// Blank values are skipped so empty sections print nothing; a multi-item value prints as
		// "name = " followed by the joined block.
		if (!string.IsNullOrWhiteSpace(value)) { input.LogLine.LogLine("{0} = {1}", name, value); }
	}

	/// <summary>
	/// The running app's version is passed to the converter as MainVersion.
	/// </summary>
	private static Version entryAssemblyVersion { get { return AppVersionInfo.Version; } }

	private static string exeFilePath
	{
		get
		{
			// A non-blank appSettings value wins. Otherwise, for an exe at C:\Tools\conv.exe, the
			// result is C:\Tools\MainConverter\zpupgrader.exe.
			string result = ConfigurationManager.AppSettings["upgraderExeFilePath"];
			if (!string.IsNullOrWhiteSpace(result)) { return result; }

			string thisExeFilePath = Assembly.GetEntryAssembly().Location;
			string binFolderPath = Path.Combine(Path.GetDirectoryName(thisExeFilePath), "MainConverter");
			string converterExeFilePath = Path.Combine(binFolderPath, "zpupgrader.exe");

			return converterExeFilePath;
		}
	}

	/// <summary>
	/// Copying into a new list gives an empty sequence when the result or its array is null.
	/// </summary>
	private static IEnumerable<Exception> makeExceptions(PerformConvertResultParameter result)
	{
		List<Exception> list = new List<Exception>();

		if (result != null && result.Exceptions != null) { list.AddRange(result.Exceptions); }

		return list;
	}

	private static IEnumerable<Exception> makeIgnoredValidationExceptions(PerformConvertResultParameter result)
	{
		List<Exception> list = new List<Exception>();

		if (result != null && result.IgnoredValidationExceptions != null) { list.AddRange(result.IgnoredValidationExceptions); }

		return list;
	}
}
