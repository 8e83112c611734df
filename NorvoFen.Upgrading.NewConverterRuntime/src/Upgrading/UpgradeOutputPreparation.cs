/*
 * Runs the website-output step that follows a finished conversion and turns its failures into
 * upgrade results. Run turns image read errors into a deduplicated warning on the UpgradeResult
 * instead of failing the upgrade. Any other non-cancel error is thrown as an UpgradeException
 * tagged PreparingOutput. ReportMissingImages adds the same kind of warning for image files that
 * no longer exist.
 */
using System;
using System.IO;
using System.Linq;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Upgrading.Core;

namespace NorvoFen.Upgrading.NewConverterRuntime.Upgrading
{
	internal static class UpgradeOutputPreparation
	{
		internal static void Run(Action action, UpgradeResult result)
		{
			try
			{
				action();
			}
			catch (Exception ex) when (result != null && ImageAssetReadException.Find(ex) is ImageAssetReadException imageException)
			{
				const string prefix = "Das Projekt wurde konvertiert. Die Website konnte anschließend wegen eines Bildfehlers nicht vollständig erzeugt werden. ";
				string warning = prefix
					+ imageException.Message
					+ " Nach der Korrektur die Website vollständig neu erstellen und vor dem Veröffentlichen prüfen.";

				AddWarning(result, warning);
				result.RebuildSuggestion = UpgradeResult.RebuildType.None;
				result.OutputPreparationIncomplete = true;
				LogAndTraceHelper.LogWarn(ex, warning);
			}
			catch (UpgradeException uex) when (uex.Stage == UpgradeException.UpgradeStage.PreparingOutput)
			{
				throw;
			}
			catch (Exception ex) when (!CancelHelper.IsOperationCanceledException(ex))
			{
				throw new UpgradeException(
					"Das Projekt wurde konvertiert. Fehler beim anschließenden Vorbereiten oder Erzeugen der Website.",
					ex)
				{
					Stage = UpgradeException.UpgradeStage.PreparingOutput
				};
			}
		}

		internal static void ReportMissingImages(WebProject project, UpgradeResult result)
		{
			if (result == null)
			{
				return;
			}

			foreach (WebImageAsset image in project.AssetManager.GetAllImageAssets())
			{
				string filePath = image.GetFilePath(ImageFileVersion.Original);
				if (string.IsNullOrEmpty(filePath))
				{
					continue;
				}

				try
				{
					// The call is used only as an existence probe: a missing file or folder throws
					// and becomes a warning, while any other exception propagates.
					File.GetAttributes(filePath);
				}
				catch (Exception ex) when (ex is FileNotFoundException || ex is DirectoryNotFoundException)
				{
					var exception = new ImageAssetReadException(image.ID, image.Name, filePath, "fehlt");
					AddWarning(result, exception.Message + " Die Website ist ohne dieses Bild möglicherweise unvollständig. Vor dem Veröffentlichen prüfen.");
				}
			}
		}

		private static void AddWarning(UpgradeResult result, string warning)
		{
			// Warnings with exactly the same text are skipped, so repeated calls never list one
			// warning twice.
			if (result.ErrorsWarningsAndInfos.Any(entry =>
				entry.Item1 == UpgradeResult.EntryType.Warning &&
				entry.Item2 == warning))
			{
				return;
			}

			result.ErrorsWarningsAndInfos.Add(new Tuple<UpgradeResult.EntryType, string>(
				UpgradeResult.EntryType.Warning,
				warning));
		}
	}
}
