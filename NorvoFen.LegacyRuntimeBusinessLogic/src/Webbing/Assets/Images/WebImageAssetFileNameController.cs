using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text.RegularExpressions;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using ZetaLongPaths;
using ZetaLongPaths.Native;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Images {
	/// <summary>
	/// Stellt extrahierte Teillogik des WebImageAssets zur Generierung von Dateinamen bereit.
	/// </summary>
	public static class WebImageAssetFileNameController {
		/// <summary>
		/// Generates a new unique file name from prefix, variable text and postfix.
		/// </summary>
		/// <returns>A new credible file name, e.g. <code>Test_ABC_0123.jpg</code>.</returns>
		public static string AutoGenerateImageFileName(WebImageAsset imageAsset, int runningImportIndex, string originalFileName, string prefixText, string variableText, string postfixText) {
			// Colons are stripped and one is put back as the format separator, so "abc" becomes
			// the placeholder "{0:abc}", which formats the running index.
			variableText = variableText.Trim().Trim(new[] { ':' });
			if (!String.IsNullOrEmpty(variableText))
				variableText = ":" + variableText;

			prefixText = String.IsNullOrEmpty(prefixText) ? String.Empty : ProducerStringHelper.MakeValidFileName(prefixText, new ValidFileOrFolderNameParameters {
				AllowRewrite = false,
				ForceLowerCase = false
			});
			postfixText = String.IsNullOrEmpty(postfixText) ? String.Empty : ProducerStringHelper.MakeValidFileName(postfixText, new ValidFileOrFolderNameParameters {
				AllowRewrite = false,
				ForceLowerCase = false
			});
			// For example prefix "Test_", variable "0000" and postfix "" give the template
			// "Test_{0:0000}"; index 0 then yields "Test_0001".
			string intelliTemplate = String.Format("{0}{{0{1}}}{2}", prefixText, variableText, postfixText);

			// A $Date(fmt) token is replaced by the current time formatted with fmt, before the
			// index is formatted.
			MatchCollection dateTimeMatches = Regex.Matches(intelliTemplate, @"\$Date\((.*?)\)");
			foreach (Match dateTimeMatch in dateTimeMatches) {
				List<Group> effectiveMatchGroups = ProducerStringHelper.GetEffectiveMatchGroups(dateTimeMatch);
				intelliTemplate = intelliTemplate.Replace(dateTimeMatch.Value, DateTime.Now.ToString(effectiveMatchGroups[1].Value));
			}

			int seiz = 0;
			string test;
			while (true) {
				test = String.Format(intelliTemplate, runningImportIndex + 1);
				string img = test + ZlpPathHelper.GetExtension(originalFileName);
				string luv = LookupUniqueVisualOutputFileName(imageAsset, img);
				// The name is accepted only if the lookup returns its sanitised form unchanged, meaning no other
				// asset uses it; otherwise the index moves up and the next name is tried.
				if (String.Compare(sanitizeVisualOutputFileName(img), luv, StringComparison.OrdinalIgnoreCase) == 0) {
					break;
				}
				// After about 1000 collisions a hyphenated GUID replaces the whole base name.
				if (seiz > 1000) {
					test = Guid.NewGuid().ToString();
					break;
				}
				runningImportIndex++;
				seiz++;
			}

			return String.Format("{0}{1}", test, ZlpPathHelper.GetExtension(originalFileName));
		}

		public static ZlpFileInfo GetImageAssetOutputFilePath(WebImageAsset imageAsset, WebSettingsTemplateLink templateLink,
			ImageFileVersion imageFileVersion, StoreInformation storeInformation) {

			String path = ZlpPathHelper.Combine(templateLink.GetOutputMediaImagesFolder(storeInformation).FullName, imageAsset.GetVisualOutputFileName(imageFileVersion));
			return new ZlpFileInfo(path);
		}

		/// <summary>
		/// Gibt den absoluten virtuellen Pfad auf der Webseite zurück, URL-kodiert.
		/// </summary>
		public static string GetImageAssetAbsoluteVirtualFilePath(WebImageAsset imageAsset, TemplateProject templateProject,
			ImageFileVersion imageFileVersion) {
			WebProject webProject = imageAsset.WebProject;
			WebSettingsTemplateLink templateLink = webProject.SettingsTemplateLink.LookupTemplateLink(templateProject);
			if (templateLink == null) {
				throw new NullReferenceException();
			}
			if (templateLink.UseSharedAssetFiles) {
				templateLink = webProject.SettingsTemplateLink.LookupTemplateLink(webProject.SettingsTemplateLink.PrimaryTemplateProject);
				if (templateLink == null) {
					throw new NullReferenceException();
				}
			}

			String virtualPath = ZlpPathHelper.CombineVirtual("/", templateLink.RawOutputBaseFolder, "media/images/",
				imageAsset.GetVisualOutputFileName(imageFileVersion));

			// Kodiere die vielleicht deutschen Sonderzeichen
			String shortenedAssetIntendedVirtualPath = virtualPath;
			shortenedAssetIntendedVirtualPath = ZlpPathHelper.ConvertBackSlashsToForwardSlashs(shortenedAssetIntendedVirtualPath);
			shortenedAssetIntendedVirtualPath = ProducerPathHelper.UrlEncode(shortenedAssetIntendedVirtualPath, PathHelper.UrlEncoding.Unicode, System.Text.Encoding.Default);

			return shortenedAssetIntendedVirtualPath;
		}

		/// <summary>
		/// Gibt den relativen virtuellen Pfad von der Seite aus zurück, URL-kodiert.
		/// </summary>
		public static string GetImageAssetRelativeVirtualFilePath(WebImageAsset imageAsset, TemplateProject templateProject,
			ImageFileVersion imageFileVersion, WebPage page) {
			WebProject webProject = imageAsset.WebProject;
			WebSettingsTemplateLink templateLink = webProject.SettingsTemplateLink.LookupTemplateLink(templateProject);
			if (templateLink == null) {
				throw new NullReferenceException();
			}
			if (templateLink.UseSharedAssetFiles) {
				templateLink = webProject.SettingsTemplateLink.LookupTemplateLink(webProject.SettingsTemplateLink.PrimaryTemplateProject);
				if (templateLink == null) {
					throw new NullReferenceException();
				}
			}

			String virtualPath = ZlpPathHelper.CombineVirtual("/", templateLink.RawOutputBaseFolder, "media/images/",
				imageAsset.GetVisualOutputFileName(imageFileVersion));

			// Datei ist bekannt, wir berechnen relativen Verweis von der Webseite aus:
			String localPath = webProject.PageManager.GetVirtualRelativePageOutputFilePath(page, templateProject, true);
			String shortenedAssetIntendedVirtualPath = webProject.PageManager.GetRelativePathFromTo(localPath, virtualPath);

			// Kodiere die vielleicht deutschen Sonderzeichen
			shortenedAssetIntendedVirtualPath = ZlpPathHelper.ConvertBackSlashsToForwardSlashs(shortenedAssetIntendedVirtualPath);
			shortenedAssetIntendedVirtualPath = ProducerPathHelper.UrlEncode(shortenedAssetIntendedVirtualPath, PathHelper.UrlEncoding.Unicode, System.Text.Encoding.Default);

			return shortenedAssetIntendedVirtualPath;
		}

		/// <summary>
		/// The returned name is checked against both the working-copy and content-copy output names
		/// of all other assets.
		/// </summary>
		public static string LookupUniqueVisualOutputFileName(WebImageAsset imageAsset, string desiredFileName) {
			WebProject webProject = imageAsset.WebProject;
			// Zunächst ungewünschte Platzhalter ersetzen
			desiredFileName = sanitizeVisualOutputFileName(desiredFileName);

			// Prüfen, ob diese Datei noch unbekannt ist, wenn nicht geben wir sie zurück
			if (!hasAssetWithName(webProject, desiredFileName, imageAsset.ID)) {
				return desiredFileName;
			}

			ZlpSplittedPath splittedPath = ZlpPathHelper.SplitPath(desiredFileName);
			string nameWithoutExtension = splittedPath.NameWithoutExtension;
			string extension = splittedPath.Extension;

			// Nachsehen, ob es in Name direkt davor eine Zahl zu sehen gibt (dann als Startpunkt nehmen)
			string volleAufgabe;
			string anhang;
			int startZahl;
			int zahlWidth;
			// If the name ends in a number, counting continues from that number with its width
			// kept, e.g. "img007" then "img008"; otherwise "-01" to "-15" is appended.
			bool foundNumber = ProducerFileHelper.DetectLastNumberInString(nameWithoutExtension, out volleAufgabe, out anhang, out startZahl, out zahlWidth);

			// The loop makes 15 tries, and the first one reuses startZahl itself; after that a
			// GUID suffix is used without a further check.
			for (Int32 iter = 0; iter < 15; iter++) {
				String newLastNameWithoutExtensionVersion;
				if (foundNumber) {
					newLastNameWithoutExtensionVersion = volleAufgabe + ProducerFileHelper.MakeNumLen(startZahl + iter, zahlWidth) + anhang + extension;
				} else {
					newLastNameWithoutExtensionVersion = nameWithoutExtension + "-" + (iter + 1).ToString("00") + extension;
				}
				if (!hasAssetWithName(webProject, newLastNameWithoutExtensionVersion, imageAsset.ID)) {
					return newLastNameWithoutExtensionVersion;
				}
			}
			// OK, nun nehmen wir einen sehr unwahrscheinlichen UID an.
			return String.Format("{0}-{1}{2}", splittedPath.NameWithoutExtension, Guid.NewGuid().ToString("N"), splittedPath.Extension);
		}

		private static string sanitizeVisualOutputFileName(string fileName) {
			fileName = ProducerStringHelper.MakeValidFileName(fileName);
			return Regex.Replace(fileName, @"[^a-zA-Z_0-9%$\{\}\-\.\+!\\\(\),]", "-", RegexOptions.IgnoreCase);
		}

		/// <summary>
		/// ignoreAssetID excludes the asset being renamed, so its current name does not count as
		/// taken.
		/// </summary>
		private static bool hasAssetWithName(WebProject webProject, string fileName, int ignoreAssetID) {
			int i = Convert.ToInt32(
				webProject.DataQuerier.ExecuteValue(
					@"SELECT COUNT(*)
						    FROM [Asset]
						    WHERE ([VisualWorkingCopyOutputFileName]=@Path1 OR [VisualContentCopyOutputFileName]=@Path2)
						    AND [ID]<>@ID",
					webProject.DataQuerier.CreateParameterCollection(
						webProject.DataQuerier.CreateParameter("@Path1", fileName),
						webProject.DataQuerier.CreateParameter("@Path2", fileName),
						webProject.DataQuerier.CreateParameter("@ID", ignoreAssetID)
					),
					new DataCacheInformation("Asset")
				)
			);
			return i > 0;
		}

		/// <summary>
		/// Takes the filename of the content copy and manipulates it so that it becomes 
		/// its "working copy filename counterpart". 
		/// In this case it means that the filename ends in ...-large.ext
		/// </summary>
		public static string FormatWorkingCopyOutputFileNameFromContentCopy(string contentCopyVisualOutputFileName) {
			// Both null and empty input throw ArgumentNullException.
			if (String.IsNullOrEmpty(contentCopyVisualOutputFileName))
				throw new ArgumentNullException("contentCopyVisualOutputFileName");
			ZlpSplittedPath splittedPath = ZlpPathHelper.SplitPath(contentCopyVisualOutputFileName);
			return String.Format("{0}-{1}{2}", splittedPath.NameWithoutExtension, "large", splittedPath.Extension);
		}

		/// <summary>
		/// Stellt sicher, dass die Inhalts- und Arbeitskopie im Falle der Übergabe NULL adäquate Werte haben.
		/// Zudem stellt sie im Falle einer gültigen Namensübergabe sicher, dass die Namen (wie für ContentCopy/WorkingCopy erwartet) genutzt werden.
		/// </summary>
		/// <param name="contentCopySuggestedFileName">Wenn NULL übergeben wird, wird der aktuelle Ausgabedateiname der Inhaltskopie verwendet.</param>
		/// <param name="allowExtensionChange">Erlaubt eine von der bisherigen Inhaltskopie abweichende Dateierweiterung in <paramref name="contentCopySuggestedFileName"/>.</param>
		public static void SetContentCopyAndWorkingCopyOutputFileNames(WebImageAsset imageAsset, string contentCopySuggestedFileName, bool allowExtensionChange) {
			// Null or whitespace input falls back to the current content-copy name, which is then
			// made unique again.
			if (string.IsNullOrWhiteSpace(contentCopySuggestedFileName)) {
				contentCopySuggestedFileName = imageAsset.GetVisualOutputFileName(ImageFileVersion.ContentCopy);
			}

			// Prüfen ob Dateiendung fehlt
			if (String.IsNullOrWhiteSpace(ZlpPathHelper.GetExtension(contentCopySuggestedFileName))) {
				contentCopySuggestedFileName = contentCopySuggestedFileName.Trim(new[] { '.' }) + ZlpPathHelper.GetExtension(imageAsset.GetVisualOutputFileName(ImageFileVersion.ContentCopy));
			}

			// Dateiendung des DateiserverName-Strings auf die der alten VisualOutputFileName der Inhaltskopie abändern
			if (!allowExtensionChange) {
				// Unless allowExtensionChange is set, the previous content-copy extension is
				// always kept.
				contentCopySuggestedFileName = ZlpPathHelper.ChangeExtension(contentCopySuggestedFileName, ZlpPathHelper.GetExtension(imageAsset.GetVisualOutputFileName(ImageFileVersion.ContentCopy)));
			}

			imageAsset.SetVisualOutputFileName(ImageFileVersion.ContentCopy, LookupUniqueVisualOutputFileName(imageAsset, contentCopySuggestedFileName));
			// The working-copy name is derived from the suggested name, not from the unique name
			// chosen above, then made unique on its own. For example "a.jpg" gives "a-large.jpg".
			imageAsset.SetVisualOutputFileName(ImageFileVersion.WorkingCopy, LookupUniqueVisualOutputFileName(imageAsset, FormatWorkingCopyOutputFileNameFromContentCopy(contentCopySuggestedFileName)));
		}

		public static void ReplaceWorkingCopyWithNewFile(WebImageAsset imageAsset, string sourceFilePath, bool allowExtensionChange) {

			// Lösche Arbeitskopie und ersetze sie mit dem Bild aus dem Pool,
			// setze außerdem den Namen der ContentCopy auf den der neuen Datei.

			// Alte Arbeitskopie löschen
			String oldFilePath = imageAsset.GetFilePath(ImageFileVersion.WorkingCopy);
			// The old working copy is deleted before the move, so if the move fails, neither the
			// old nor the new file is in place.
			ZlpSafeFileOperations.SafeDeleteFile(oldFilePath);

			// Bild in Pool verschieben, Dateinamen setzen
			ZlpFileInfo targetFilePath = ProducerFileHelper.GenerateUniqueDstFilePath(new ZlpFileInfo(sourceFilePath),
				imageAsset.WebProject.SettingsGeneral.MediaWorkingCopyImagesFolder, FileUniqueMode.RealLookup);
			ZlpSafeFileOperations.SafeMoveFile(sourceFilePath, targetFilePath);
			imageAsset.SetFileName(ImageFileVersion.WorkingCopy, targetFilePath.Name);

			// The output names follow the original source file name, not the renamed name in the
			// pool.
			SetContentCopyAndWorkingCopyOutputFileNames(imageAsset, ZlpPathHelper.GetFileNameFromFilePath(sourceFilePath), allowExtensionChange);
		}
	}
}
