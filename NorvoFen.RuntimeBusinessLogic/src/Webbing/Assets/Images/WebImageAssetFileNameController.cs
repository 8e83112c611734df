/*
 * Picks output file names for web image assets so that no two assets share a visual output name,
 * and builds the physical and relative paths to those files under media/images. Names are first
 * sanitised for URL use. They are then checked against the Asset table, looking at both the
 * working-copy and the content-copy output name columns and ignoring the asset itself. A clash is
 * resolved by raising a trailing number, appending -NN, or finally appending a GUID.
 * SetContentCopyAndWorkingCopyOutputFileNames reserves a content-copy name and a "-large"
 * working-copy name for an asset. ReplaceWorkingCopyWithNewFile moves a new file into place and
 * then reruns that naming.
 */
using NorvoFen.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;
using System;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.RuntimeBase.Files;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Images
{
    public static class WebImageAssetFileNameController
    {
        /// <summary>
        /// Builds a format string from prefix, variable and postfix and fills in a one-based
        /// running number. It keeps raising the number until the lookup accepts the name, then
        /// appends the original file's extension. Neither this method nor the lookup writes
        /// anything to the database.
        /// </summary>
        public static string AutoGenerateImageFileName(WebImageAsset imageAsset, int runningImportIndex, string originalFileName, string prefixText, string variableText, string postfixText)
        {
            // Whitespace and then colons are trimmed from both ends, and a single leading colon is
            // added back so the text becomes a format specifier. For example " :000 " becomes
            // ":000", so {0:000} renders index 0 as "001". A null or empty variable leaves the
            // placeholder as a plain {0}.
            variableText = variableText?.Trim().Trim(':');
            if (!String.IsNullOrEmpty(variableText))
                variableText = ":" + variableText;

            // Prefix and postfix are made into valid file names without rewriting or lowercasing.
            // A null or empty input, or a null result, becomes an empty string.
            prefixText = (!String.IsNullOrEmpty(prefixText) ? ProducerStringHelper.MakeValidFileName(prefixText, new ValidFileOrFolderNameParameters() { AllowRewrite = false, ForceLowerCase = false }) : string.Empty) ?? String.Empty;
            postfixText = (!String.IsNullOrEmpty(postfixText) ? ProducerStringHelper.MakeValidFileName(postfixText, new ValidFileOrFolderNameParameters() { AllowRewrite = false, ForceLowerCase = false }) : string.Empty) ?? String.Empty;

            // Example: prefix "img-", variable ":000" and an empty postfix give "img-{0:000}".
            string formatString = $"{prefixText}{{0{variableText}}}{postfixText}";
            // Each $Date(...) token is replaced by the current local time, formatted with the text
            // inside the parentheses, before String.Format runs. For example, $Date(yyyy) becomes
            // the four-digit year.
            foreach (Match match in Regex.Matches(formatString, @"\$Date\((.*?)\)"))
            {
                var groups = ProducerStringHelper.GetEffectiveMatchGroups(match);
                formatString = formatString.Replace(match.Value, DateTime.Now.ToString(groups[1].Value));
            }

            string fileNameTry;
            int limit = 0;
            while (true)
            {
                // runningImportIndex is zero-based, so index 0 produces the number 1.
                fileNameTry = String.Format(formatString, runningImportIndex + 1);

                string fileNameTrial = fileNameTry + ZspPathHelper.GetExtension(originalFileName);
                string actualFileNameTrial = LookupUniqueVisualOutputFileName(imageAsset, fileNameTrial);
                // The name is accepted only when the uniqueness lookup returns its sanitised form unchanged,
                // ignoring case.
                if (String.Compare(sanitizeVisualOutputFileName(fileNameTrial), actualFileNameTrial, StringComparison.OrdinalIgnoreCase) == 0)
                    break;

                // limit is only checked after a failed attempt and is raised afterwards. The GUID
                // fallback therefore takes over on the 1002nd rejected name.
                if (limit > 1000)
                {
                    // Falls ein anderer Artikel ein Bild mit dem gleichen Namen hochlädt
                    // kann es zu einer infinite Loop führen, weil ein neuer Eintrag hinzugefügt
                    // wird, welcher die gleiche Id 'runningImportIndex' benutzt. Da aber
                    // der andere Artikel im Background noch umbenannt wird, ist die Wahrscheinlichkeit
                    // gross, dass dieser Fehler im Anschluss wieder die 'runningImportIndex' verwendet.
                    // 
                    // Deshalb wird im Wiederholungsfall lediglich ein eindeutiger Name generiert.
                    fileNameTry = Guid.NewGuid().ToString();
                    break;
                }
                // Both counters advance together, so the next try uses the next number in the
                // sequence.
                ++runningImportIndex;
                ++limit;
            }

            // The returned name is the unsanitised form of the accepted name; it can differ only
            // in letter case from what the lookup returned.
            return fileNameTry + ZspPathHelper.GetExtension(originalFileName);
        }

        /// <summary>
        /// The physical path is the store's output media images folder combined with the asset's
        /// visual output file name for the requested version. A null combination yields an empty
        /// path.
        /// </summary>
        public static FileInfo GetImageAssetOutputFilePath(
            WebImageAsset imageAsset,
            ImageFileVersion imageFileVersion,
            StoreInformation storeInformation)
        {
            return new FileInfo(
                ZspPathHelper.Combine(imageAsset.WebProject.SettingsOutput.GetOutputMediaImagesFolder(storeInformation).FullName, imageAsset.GetVisualOutputFileName(imageFileVersion)) ?? String.Empty);
        }

        /// <summary>
        /// The image's virtual path /media/images/&lt;name&gt; is made relative to the page's
        /// virtual output path. Backslashes are then turned into forward slashes and the result is
        /// URL-path-encoded, so pages at different depths get different relative links.
        /// </summary>
        public static string GetImageAssetRelativeVirtualFilePath(
            WebImageAsset imageAsset,
            Layout layout,
            ImageFileVersion imageFileVersion,
            WebPage page)
        {
            WebProject webProject = imageAsset.WebProject;
            string imageOutputPath = ZspPathHelper.CombineVirtual("/media/images/", imageAsset.GetVisualOutputFileName(imageFileVersion));
            string virtualPageOutputPath = WebPageManager.GetVirtualRelativePageOutputFilePath(page, layout, true, false);
            string imageAbsoluteRelativePath = webProject?.PageManager.GetRelativePathFromTo(virtualPageOutputPath, imageOutputPath);
            return ProducerPathHelper.UrlEncode(ZspPathHelper.ConvertBackSlashsToForwardSlashs(imageAbsoluteRelativePath), PathHelper.UrlEncoding.UrlPathEncode, Encoding.Default);
        }

        /// <summary>
        /// The desired name is sanitised first. If no other asset uses it, it is returned
        /// unchanged. Otherwise up to 15 numbered variants are tried. "photo7.jpg" gives
        /// photo8.jpg, photo9.jpg and so on, with MakeNumLen given the original digit count, while
        /// "photo.jpg" gives photo-01.jpg through photo-15.jpg. If all 15 are taken, a 32-hex-digit
        /// GUID is appended without a further check.
        /// </summary>
        public static string LookupUniqueVisualOutputFileName(WebImageAsset imageAsset, string desiredFileName)
        {
            WebProject webProject = imageAsset.WebProject;

            desiredFileName = sanitizeVisualOutputFileName(desiredFileName);

            // The asset's own ID is excluded, so keeping the name an asset already holds is not
            // treated as a clash.
            if (!hasAssetWithName(webProject, desiredFileName, imageAsset.ID))
                return desiredFileName;

            ZspSplittedPath splittedPath = ZspPathHelper.SplitPath(desiredFileName);
            string nameWithoutExtension = splittedPath?.NameWithoutExtension;
            string extension = splittedPath?.Extension;
            bool numberDetected = ProducerFileHelper.DetectLastNumberInString(nameWithoutExtension, out string start, out string end, out int numVal, out int numLen);
            // append -NN until we have a unique asset name
            for (int iIndex = 0; iIndex < 15; ++iIndex)
            {
                string possibleFileName;
                if (numberDetected)
                    possibleFileName = $"{start}{ProducerFileHelper.MakeNumLen(numVal + iIndex + 1, numLen)}{end}{extension}";
                else
                    possibleFileName = $"{nameWithoutExtension}-{iIndex + 1:00}{extension}";

                if (!hasAssetWithName(webProject, possibleFileName, imageAsset.ID))
                    return possibleFileName;
            }

            return $"{splittedPath?.NameWithoutExtension}-{Guid.NewGuid():N}{splittedPath?.Extension}";
        }

        /// <summary>
        /// MakeValidFileName is called in URL mode. Any remaining characters matched by
        /// InvalidFileNameCharactersGroup are then replaced with a hyphen. A null name becomes
        /// empty before the regex runs.
        /// </summary>
        private static string sanitizeVisualOutputFileName(string fileName)
        {
            // remove leading part
            fileName = ProducerStringHelper.MakeValidFileName(fileName, new ValidFileOrFolderNameParameters() { ForUrl = true });

            // remove invalid characters
            return Regex.Replace(fileName ?? String.Empty, ProducerStringHelper.InvalidFileNameCharactersGroup, @"-", RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Counts Asset rows whose working-copy or content-copy output name equals fileName and
        /// whose ID differs from ignoreAssetID, with the result cached under "Asset". A null
        /// project or querier short-circuits to null, which converts to 0, meaning no match.
        /// </summary>
        private static bool hasAssetWithName(WebProject webProject, string fileName, int ignoreAssetID)
        {
            return Convert.ToInt32(
                webProject?.DataQuerier?.ExecuteValue(@"SELECT COUNT(*)
                    FROM [Asset]
                    WHERE ([VisualWorkingCopyOutputFileName]=@Path1 OR [VisualContentCopyOutputFileName]=@Path2)
                    AND [ID]<>@ID", webProject.DataQuerier.CreateParameterCollection(
                        webProject.DataQuerier.CreateParameter("@Path1", fileName),
                        webProject.DataQuerier.CreateParameter("@Path2", fileName),
                        webProject.DataQuerier.CreateParameter("@ID", ignoreAssetID)), new DataCacheInformation("Asset"))) > 0;
        }

        /// <summary>
        /// Example: "pic.jpg" becomes "pic-large.jpg". A null or empty input throws instead of
        /// producing a name.
        /// </summary>
        public static string FormatWorkingCopyOutputFileNameFromContentCopy(string contentCopyVisualOutputFileName)
        {
            if (String.IsNullOrEmpty(contentCopyVisualOutputFileName))
                throw new ArgumentNullException(nameof(contentCopyVisualOutputFileName));

            ZspSplittedPath splittedPath = ZspPathHelper.SplitPath(contentCopyVisualOutputFileName);
            return splittedPath?.NameWithoutExtension + "-large" + splittedPath?.Extension;
        }

        /// <summary>
        /// A blank suggestion falls back to the current content-copy name. A suggestion with no
        /// extension gets the current content-copy extension after trailing dots are trimmed, so
        /// "pic." becomes "pic.jpg". When an extension change is not allowed, the current extension
        /// is forced back.
        /// </summary>
        public static void SetContentCopyAndWorkingCopyOutputFileNames(WebImageAsset imageAsset, string contentCopySuggestedFileName, bool allowExtensionChange)
        {
            if (String.IsNullOrWhiteSpace(contentCopySuggestedFileName))
                contentCopySuggestedFileName = imageAsset.GetVisualOutputFileName(ImageFileVersion.ContentCopy);

            if (String.IsNullOrWhiteSpace(ZspPathHelper.GetExtension(contentCopySuggestedFileName)))
                contentCopySuggestedFileName = contentCopySuggestedFileName?.Trim('.') + ZspPathHelper.GetExtension(imageAsset.GetVisualOutputFileName(ImageFileVersion.ContentCopy));

            if (!allowExtensionChange)
                contentCopySuggestedFileName = ZspPathHelper.ChangeExtension(contentCopySuggestedFileName, ZspPathHelper.GetExtension(imageAsset.GetVisualOutputFileName(ImageFileVersion.ContentCopy)));

            // The content-copy name is reserved before the working-copy name is looked up.
            imageAsset.SetVisualOutputFileName(ImageFileVersion.ContentCopy, LookupUniqueVisualOutputFileName(imageAsset, contentCopySuggestedFileName));
            // The working-copy name comes from the suggestion, not from the reserved content-copy
            // name. So if "pic.jpg" was taken and became "pic-01.jpg", the working copy is still
            // looked up as "pic-large.jpg".
            imageAsset.SetVisualOutputFileName(ImageFileVersion.WorkingCopy, LookupUniqueVisualOutputFileName(imageAsset, FormatWorkingCopyOutputFileNameFromContentCopy(contentCopySuggestedFileName)));
        }

        /// <summary>
        /// The old working-copy file is deleted. The source file is then moved, not copied, into
        /// the working-copy images folder under a unique name, and both output names are
        /// recomputed. With allowExtensionChange false, the extension set from the new file is
        /// reverted to the previous content-copy extension.
        /// </summary>
        public static void ReplaceWorkingCopyWithNewFile(WebImageAsset imageAsset, string sourceFilePath, bool allowExtensionChange)
        {
            ZspSafeFileOperations.SafeDeleteFile(imageAsset.GetFilePath(ImageFileVersion.WorkingCopy));

            FileInfo destFile = ProducerFileHelper.GenerateUniqueDstFilePath(new FileInfo(sourceFilePath), imageAsset.WebProject.SettingsGeneral.MediaWorkingCopyImagesFolder, FileUniqueMode.RealLookup);
            ZspSafeFileOperations.SafeMoveFile(sourceFilePath, destFile.FullName);

            imageAsset.SetFileName(ImageFileVersion.WorkingCopy, destFile.Name);
            string contentCopySuggestedFileName = imageAsset.GetVisualOutputFileName(ImageFileVersion.ContentCopy);
            string contentCopyExtension = ZspPathHelper.GetExtension(sourceFilePath);
            contentCopySuggestedFileName = ZspPathHelper.ChangeExtension(contentCopySuggestedFileName, contentCopyExtension);

            SetContentCopyAndWorkingCopyOutputFileNames(imageAsset, contentCopySuggestedFileName, allowExtensionChange);
        }
    }
}
