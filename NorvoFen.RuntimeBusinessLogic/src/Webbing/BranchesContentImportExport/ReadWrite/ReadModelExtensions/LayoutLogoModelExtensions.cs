#nullable enable

using System;
using System.IO;
using ZetaShortPaths;
using NorvoFen.RuntimeBusinessLogic.Layouts.Configuration;
using NorvoFen.RuntimeBusinessLogic.Layouts.Logo;
using NorvoFen.RuntimeBusinessLogic.Layouts.Tools;
using NorvoFen.RuntimeBusinessLogic.Layouts.Variants;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBase.Caching;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Publishing;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;
using LayoutLogoModel = NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels.LayoutLogoModel;
using NorvoFen.RuntimeBusinessLogic.Webbing.Dependencies;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModelExtensions
{
	/// <summary>
	/// Erweiterungen für <see cref="LayoutLogoModel"/>
	/// </summary>
	internal static class LayoutLogoModelExtensions
	{
		/// <summary>
		/// Speichere Logo-Informationen im Layout und in der aktuell ausgewählten Variante des angegebenen Projekts.
		/// </summary>
		/// <param name="model">Datenmodell.</param>
		/// <param name="project">Projekt, in dem nach Platzhalter gesucht wird.</param>
		/// <param name="logoUniqueID">Platzhalter für neue Logo-Datei.</param>
		/// <returns>Bearbeitete Variante - oder null, falls keine vorhanden ist.</returns>
		public static LayoutVariant? Import(this LayoutLogoModel model, WebProject project, string? logoUniqueID)
		{
			// A null model does nothing and returns null, before the layout or variant is touched.
			if (model == null)
				return null;

			// Layout und Variante für Bearbeitung laden - was aktuell auch immer ausgewählt ist bzw. zuletzt ausgewählt wurde
			var layout = project.GetLayout();
			var variant = project.GetVariant(true);

			// es kann sein, daß die ausgewählte Variante NIEMAND editieren darf => in diesem Fall eine automatisch generierte Variante auswählen
			DirectoryInfo? autoLoadVariantDirectory = null;
			// A variant that normal users cannot edit is recorded as an automatic variant under
			// "layouts" and loaded into the same object, so later writes go to that copy.
			if (variant != null && !variant.CanNormalUserEdit(layout))
			{
				autoLoadVariantDirectory = //
					LayoutVariantController.RecordAutomaticVariant(layout, variant, project.BaseFolderPath.CombineDirectory("layouts").CheckCreate());

				// die neu gefundene Variante muß nun noch geladen werden
				variant.Load(autoLoadVariantDirectory);
			}

			// The previous value is read before any write, so the logo file path stored in the
			// variant can be replaced after the copy below.
			var item = LayoutReadWriteImageHelper.DetectItem(layout, logoUniqueID, true);
			var getValueInfo = new LayoutVariantGetValueInfo
			{
				ItemUniqueID = item.UniqueID,
				Layout = layout
			};

			// nun die vormals gespeicherten (nur für IMAGE/LOGO) Variant-Item-Properties holen bevor dann Änderungen vorgenommen werden
			LayoutVariantValue? variantValue = variant?.GetValue(getValueInfo);

			// Breite und Höhe des Layout-Logos speichern
			var computedWidthUniqueID = item.GetAdditionalPropertyByName("widthUniqueID");
			var computedHeightUniqueID = item.GetAdditionalPropertyByName("heightUniqueID");

			// explizit in das Layout-Objekt schreiben
			new LayoutItemReadWriterHelperController(layout, variant) //
				.SetItemToLayout(computedWidthUniqueID, model.Width, true);

			new LayoutItemReadWriterHelperController(layout, variant) //
				.SetItemToLayout(computedHeightUniqueID, model.Height, true);

			// Datei für das Logo kopieren
			var strNewFilePath = default(string);
			// Embedded bytes go through a temporary folder with a GUID name. This keeps parallel
			// imports apart, and the finally block removes the folder whether the copy succeeds or
			// fails.
			if (model.Data?.Length > 0)
			{
				// die Logo-Datei muß aus den Exportdaten in eine physische Datei geschrieben werden
				// somit kann das Logo in das Zielprojekt übertragen werden
				var tempDir = ZetaShortPaths.ZspIOHelper.GetTempDirectory();
				var tempFileDir = tempDir.CombineDirectory($"ZP-TEMP-{Guid.NewGuid()}").CheckCreate();
				var tempFilePath = tempFileDir.CombineFile(model.FileName);
				try
				{
					var basePath = Path.GetFullPath(tempFileDir.FullName).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
					// The file name comes from the model, so the resolved path has to stay inside
					// the temporary folder. Otherwise it throws before anything is written.
					if (!Path.GetFullPath(tempFilePath.FullName).StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
						throw new InvalidOperationException($"Der Dateipfad '{tempFilePath.FullName}' liegt außerhalb des Ordners '{basePath}'.");

					tempFilePath.WriteAllBytes(model.Data);
					strNewFilePath = LayoutLogoController.DoCopyImage(layout, variant, tempFilePath.FullName, tempFilePath.NameWithoutExtension());
				}
				finally
				{
					tempFileDir.SafeDelete();
				}
			}
			else
			{
				// die Datei liegt physisch vor - mehr müssen wir nicht tun, um sie zu verschieben bzw. verfügbar zu machen
				strNewFilePath = LayoutLogoController.DoCopyImage(layout, variant, model.DataExternalFilePath, ZspPathHelper.GetFileNameWithoutExtension(model.DataExternalFilePath));
			}

			// nun gucken wir, ob im aktuell ausgeählten Variant-Layout die Properties gesetzt sind:
			// falls IMAGE/LOGO für im ausgewählten Layout Werte gespeichert hat, müssen diese beim Kopieren aktualisiert werden => ansonsten ist altes Logo nach Publish publiziert
			if (variantValue != null)
			{
				// Without this, the variant would keep pointing at the old logo and publishing
				// would output it.
				variantValue.Value = strNewFilePath;
			}

			// Without a variant, the layout sizes and the copied file stay in place, but nothing
			// is stored and no cache is cleared.
			if (variant == null)
				return null;

			// This is checked again after the possible switch to the automatic variant, so storing
			// into a variant that cannot be edited throws.
			variant.CheckThrowCanNormalUserEdit(layout);

			// Variant-Layout speichern
			variant.Store();

			// ist es ein "neu" angelegter Variant-Ordner, dann muß dieses Info besonders gespeichert werden
			if (autoLoadVariantDirectory != null)
			{
				// letzen geladenen Variant-Ordner im Projekt ablegen
				project.SettingsLayout.VariantFolderName = autoLoadVariantDirectory.Name;
				// The folder name is persisted so the project loads the new automatic variant next
				// time.
				project.SettingsLayout.Store();
			}

			// alle Render-File-Operations clearen
			RenderFileOperationManager.ClearCacheAll(project);
			// All caches are cleared before the pages are marked dirty, so the rebuild cannot pick
			// up stale logo output.
			PublishFileOperationManager.ClearCacheAll(project);
			project.ClearInMemoryCache();

			project.Context.CachingEnvironment?.MemCacheManager.InvalidateData();
			project.Context.CachingEnvironment?.SqlCacheManager.InvalidateData();

			// alle Seiten im Projekt müssen aktualisiert werden - Logo hat sich geändert
			project.DependencyManager.SetAllPagesDirty("Logo wurde durch Branchen-Import geändert.", PageSetDirtyMode.All);

			// Layout-Items erzeugen: alle Template-Items müssen vom Layouter seitens NorvoFen-Core neu in den Cache geladen werden
			LayoutController.HighLevelForceAllTemplateAssetsCopied(project, true, false, "Logo wurde durch Branchen-Import geändert.");

			return variant;
		}
	}
}
