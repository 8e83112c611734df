#nullable enable

using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using MoreLinq;
using ZetaShortPaths;
using NorvoFen.RuntimeBase.Files;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModels;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.BranchesContentImportExport.ReadWrite.ReadModelExtensions
{
	/// <summary>
	/// <see cref="ImageAssetModel"/> Erweiterungen.
	/// </summary>
	public static class ImageAssetModelExtensions
	{
		#region ToImageAsset

		/// <summary>
		/// <see cref="ImageAssetModel"/> -> <see cref="WebImageAsset"/> umwandeln.
		/// </summary>
		/// <param name="model">Datenmodell.</param>
		/// <param name="project">Projekt.</param>
		/// <param name="ensureUnique">Wenn true, werden wiederholte Dateinamen nicht überschrieben, sondern um eine sequentielle Zahl ergänzt.</param>
		/// <param name="alternativeCategory">Alternative Kategorie, falls keine vorhanden ist.</param>
		/// <returns>Image-Asset.</returns>
		public static WebImageAsset ToImageAsset(this ImageAssetModel model, WebProject project, bool ensureUnique, WebAssetCategory? alternativeCategory = null)
		{
			// When ensureUnique is false, files land at their exported relative paths and
			// overwrite existing ones, and the visual output names are taken unchanged. The unique
			// branch appends numbers and asks the file name controller for free names.
			if (!ensureUnique)
				return toImageAssetNonUnique(model, project, alternativeCategory);

			// Both branches resolve the category the same way: first the target project's category
			// with the same name, then alternativeCategory, then EnsureCategory.
			return toImageAssetUnique(model, project, alternativeCategory);
		}

		/// <summary>
		/// <see cref="ImageAssetModel"/> -> <see cref="WebImageAsset"/> umwandeln.
		/// <c>ensureUnique</c> == true.
		/// </summary>
		/// <param name="model">Datenmodell.</param>
		/// <param name="project">Projekt.</param>
		/// <param name="alternativeCategory">Alternative Kategorie, falls keine vorhanden ist.</param>
		/// <returns>Image-Asset.</returns>
		static WebImageAsset toImageAssetUnique(ImageAssetModel model, WebProject project, WebAssetCategory? alternativeCategory)
		{
			// Bild wird aus der Exportdatei in das Zielprojekt geschrieben
			// Bild-Asset erstellen
			var image = new WebImageAsset(project)
			{
				Name = model.Name,
				ObjectID = model.ObjectID,
				OrderPosition = model.OrderPosition,
				Category = project.AssetManager.GetAssetCategoryByName(model.CategoryName), //  Erst einmal die Category aus dem Zielprojekt herausfinden, falls vorhanden
				UICategoryName = NormalizeCategoryName(model.UICategoryName),
				Description = model.Description
			};

			// Kategorie festlegen, falls im Zielprojekt keine gefunden wurde
			if (image.CategoryID <= 0)
			{
				// category nicht gefunden -> Kategorie anlegen
				if (alternativeCategory == null)
				{
					// The name is normalized first, so the translated auto-import label is the one
					// searched for and created.
					var usedCategory = EnsureCategory(project, NormalizeCategoryName(model.CategoryName));
					image.CategoryID = usedCategory.ID;
				}
				else
					image.CategoryID = alternativeCategory.ID;
			}

			// The exported file name is kept but the relative folder of the model is ignored, so
			// all originals go flat into the media folder. A name that is already taken gets a
			// number appended instead of being overwritten.
			var fileOriginal = ProducerFileHelper.GenerateUniqueDstFilePath(new FileInfo(model.FileNameOriginal),
				project.SettingsGeneral.MediaOriginalImagesFolder, FileUniqueMode.RealLookup);
			var fileWorkingCopy = ProducerFileHelper.GenerateUniqueDstFilePath(new FileInfo(model.FileNameWorkingCopy),
				project.SettingsGeneral.MediaWorkingCopyImagesFolder, FileUniqueMode.RealLookup);

			// The generated path is checked against the media folder before any directory is
			// created or byte written, so a file name that leads outside the folder throws before
			// anything reaches the disk.
			checkInsideFolder(project.SettingsGeneral.MediaOriginalImagesFolder, fileOriginal);
			checkInsideFolder(project.SettingsGeneral.MediaWorkingCopyImagesFolder, fileWorkingCopy);

			fileOriginal.Directory.CheckCreate();
			fileWorkingCopy.Directory.CheckCreate();

			// Original und WorkingCopy abspeichern: aus den Exportdaten oder von externen Dateien
			if (model.DataOriginal?.Length > 0)
				fileOriginal.WriteAllBytes(model.DataOriginal);
			else
				new FileInfo(model.DataExternalFilePathOriginal).CopyTo(fileOriginal.FullName, true);

			// Embedded bytes take precedence over the external path. An empty or null array falls
			// back to copying the external file, and that copy overwrites the target.
			if (model.DataWorkingCopy?.Length > 0)
				fileWorkingCopy.WriteAllBytes(model.DataWorkingCopy);
			else
			{
				new FileInfo(model.DataExternalFilePathWorkingCopy) //
					.CopyTo(fileWorkingCopy.FullName, true);
			}

			// Original- und Working-Copy-Dateien für das Bild im Container-Objekt registrieren
			image.SetFileName(ImageFileVersion.Original, fileOriginal.Name);
			// Only the bare file name is registered, without a folder, which matches the flat
			// placement above.
			image.SetFileName(ImageFileVersion.WorkingCopy, fileWorkingCopy.Name);

			// VisualOutput-Dateinamen werden komplizierter zugewiesen, da für BILDQUELLE\BILD.jpg und BILDQUELLE\BILD.jpg
			image.SetVisualOutputFileName(ImageFileVersion.WorkingCopy,
				WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(image, model.VisualOutputFileNameWorkingCopy));
			// The working-copy name is set before the content-copy name. Both lookups receive the
			// same image, so the order can affect which name gets the number.
			image.SetVisualOutputFileName(ImageFileVersion.ContentCopy,
				WebImageAssetFileNameController.LookupUniqueVisualOutputFileName(image, model.VisualOutputFileNameContentCopy));

			// Dynamische Eigenschaften im Ziel-Bild zuweisen
			model.DynamicSettings?.ForEach(cm =>
			{
				// Item1 is the property name and Item2 is its value.
				var propertyName = cm.Item1;
				var value = cm.Item2;

				// Thumbnails-Informationen werden schon über die regulären Methoden im Bild abgelegt
				if (propertyName.StartsWithNoCase("ThumbnailImageFileNames.Count") || propertyName.StartsWithNoCase("ThumbnailImageFileNames.Filename"))
					return;

				// The indexer overwrites, so when names repeat the last value wins.
				image.DynamicSettings[propertyName] = value;
			});

			return image;
		}
		
		/// <summary>
		/// <see cref="ImageAssetModel"/> -> <see cref="WebImageAsset"/> umwandeln.
		/// <c>ensureUnique</c> == false.
		/// </summary>
		/// <param name="model">Datenmodell.</param>
		/// <param name="project">Projekt.</param>
		/// <param name="alternativeCategory">Alternative Kategorie, falls keine vorhanden ist.</param>
		/// <returns>Image-Asset.</returns>
		static WebImageAsset toImageAssetNonUnique(ImageAssetModel model, WebProject project, WebAssetCategory? alternativeCategory)
		{
			// Bild wird aus der Exportdatei in das Zielprojekt geschrieben
			// Bild-Asset erstellen
			var image = new WebImageAsset(project)
			{
				Name = model.Name,
				ObjectID = model.ObjectID,
				OrderPosition = model.OrderPosition,
				Category = project.AssetManager.GetAssetCategoryByName(model.CategoryName), //  Erst einmal die Category aus dem Zielprojekt herausfinden, falls vorhanden
				UICategoryName = NormalizeCategoryName(model.UICategoryName),
				Description = model.Description
			};

			// Kategorie festlegen, falls im Zielprojekt keine gefunden wurde
			if (image.CategoryID <= 0)
			{
				// category nicht gefunden -> Kategorie anlegen
				if (alternativeCategory == null)
				{
					// The name is normalized here as well. An empty name gets the default root
					// category from EnsureCategory.
					var usedCategory = EnsureCategory(project, NormalizeCategoryName(model.CategoryName));
					image.CategoryID = usedCategory.ID;
				}
				else
					image.CategoryID = alternativeCategory.ID;
			}

			// VisualOutput-Dateinamen werden einfach zugewiesen ohne BILDQUELLE\BILD.jpg und BILDQUELLE\BILD.jpg zu beachten
			image.SetVisualOutputFileName(ImageFileVersion.ContentCopy, model.VisualOutputFileNameContentCopy);
			// The names are passed through as they are. Two images with the same visual output
			// name are not told apart here.
			image.SetVisualOutputFileName(ImageFileVersion.WorkingCopy, model.VisualOutputFileNameWorkingCopy);

			{
				// Schreibe exportierte Original-Datei in die Quellbild-Datei im Ziel
				var relativeFolderPath = model.RelativeFolderPathOriginal;
				var fileName = model.FileNameOriginal;
				// Both relativeFolderPath and fileName come from the model, so the path check
				// below is what keeps the result inside the originals folder.
				var cFileOriginal = project.SettingsGeneral.MediaOriginalImagesFolder.CombineFile(relativeFolderPath, fileName);
				// When CombineFile returns null, no file is written and no original name is
				// registered.
				if (cFileOriginal != null)
					checkInsideFolder(project.SettingsGeneral.MediaOriginalImagesFolder, cFileOriginal);
				cFileOriginal?.Directory?.CheckCreate();
				if (cFileOriginal != null)
				{
					if (model.DataOriginal?.Length > 0)
						cFileOriginal.WriteAllBytes(model.DataOriginal);
					else
						new FileInfo(model.DataExternalFilePathOriginal).CopyTo(cFileOriginal.FullName, true);

					// Originaldatei für das Bild registrieren
					image.SetFileName(ImageFileVersion.Original, fileName);
				}
			}

			{
				// Schreibe exportierte Working-Copy-Datei in die Arbeitskopie-Datei im Ziel
				var relativeFolderPath = model.RelativeFolderPathWorkingCopy;
				// Unlike the original, the working-copy name below is registered even when no file
				// was written because the path was null.
				var fileName = model.FileNameWorkingCopy;
				var cFileWorkingCopy = project.SettingsGeneral.MediaWorkingCopyImagesFolder.CombineFile(relativeFolderPath, fileName);
				if (cFileWorkingCopy != null)
					checkInsideFolder(project.SettingsGeneral.MediaWorkingCopyImagesFolder, cFileWorkingCopy);
				if (cFileWorkingCopy != null)
				{
					cFileWorkingCopy.Directory.CheckCreate();

					if (model.DataWorkingCopy?.Length > 0)
						cFileWorkingCopy.WriteAllBytes(model.DataWorkingCopy);
					else
						new FileInfo(model.DataExternalFilePathWorkingCopy).CopyTo(cFileWorkingCopy.FullName, true);
				}

				// WorkingCopy-Datei für das Bild registrieren
				image.SetFileName(ImageFileVersion.WorkingCopy, fileName);
			}

			// Dynamische Eigenschaften im Ziel-Bild zuweisen
			model.DynamicSettings?.ForEach(cm => { image.DynamicSettings[cm.Item1] = cm.Item2; });

			return image;
		}

		/// <summary>
		/// Prüft, ob die Datei innerhalb des angegebenen Ordners liegt.
		/// </summary>
		static void checkInsideFolder(DirectoryInfo folder, FileInfo file)
		{
			// The trailing separator is trimmed and one is appended, so a sibling folder whose
			// name starts the same way is not accepted. For example, base "C:\m\" does not match
			// "C:\media\x.jpg".
			var basePath = Path.GetFullPath(folder.FullName).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			var filePath = Path.GetFullPath(file.FullName);

			// GetFullPath has already resolved ".." segments, so a plain prefix comparison is
			// enough. The comparison ignores case, as Windows paths do.
			if (!filePath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
				throw new InvalidOperationException($"Der Dateipfad '{filePath}' liegt außerhalb des Ordners '{basePath}'.");
		}

		#endregion

		#region NormalizeCategoryName

		/// <summary>
		/// Normalize der Kategorie und übersetzte Namen anzeigen, falls bekannt.
		/// </summary>
		/// <param name="categoryName">Kategorie, die nicht leer.</param>
		/// <returns>Neue Kategorie.</returns>
		internal static string? NormalizeCategoryName(string? categoryName)
		{
			// null and empty are returned unchanged. Otherwise the German default label is
			// replaced, ignoring case, with the localized resource text.
			return string.IsNullOrEmpty(categoryName)
				? categoryName
				: categoryName?.ReplaceNoCase("Automatisch importiert", Resources.AutoImportedAssetCategory);
		}

		/// <summary>
		/// Kategorie zuweisen oder anlegen.
		/// </summary>
		/// <param name="project">Projekt.</param>
		/// <param name="categoryName">Nicht-leerer Kategoriename.</param>
		/// <returns><see cref="WebAssetCategory"/> für angegebenen Namen.</returns>
		public static WebAssetCategory EnsureCategory(WebProject project, string? categoryName)
		{
			// A default root category is ensured even when a name is given, so the project always
			// ends up with at least one root image category.
			var defaultCategory = project.AssetManager.GetRootAssetCategories(AssetType.Image).FirstOrDefault();

			if (defaultCategory == null)
			{
				defaultCategory = new WebAssetCategory(project)
				{
					Type = AssetType.Image,
					UIName = Resources.AutoImportedAssetCategory
				};

				// alle Sprachen in Datenbank ablegen, damit Defaults vorhanden sind
				defaultCategory.Store(StoreInformation.All);
			}

			// A null or empty name returns the first root category, or the newly created default
			// one.
			if (!string.IsNullOrEmpty(categoryName))
			{
				// The name is matched first against the category's internal Name and then against
				// its display UIName, both ignoring case. Only root categories are searched.
				var image1 = //
					project.AssetManager.GetRootAssetCategories(AssetType.Image).FirstOrDefault(c => c.Name.EqualsNoCase(categoryName)) //
					            ?? project.AssetManager.GetRootAssetCategories(AssetType.Image).FirstOrDefault(c => c.UIName.EqualsNoCase(categoryName));

				if (image1 == null)
				{
					// Only UIName is set. A later call with the same text matches through the
					// UIName fallback and does not create a duplicate.
					image1 = new WebAssetCategory(project)
					{
						Type = AssetType.Image,
						UIName = categoryName
					};

					// alle Sprachen in Datenbank ablegen, damit Defaults vorhanden sind
					image1.Store(StoreInformation.All);
				}

				return image1;
			}

			return defaultCategory;
		}

		#endregion
	}
}
