/*
 * Prepares the web-font output for one store flavor. It runs the font download check, writes one
 * stylesheet of @font-face rules straight into the output font folder, and returns file jobs for
 * the other work instead of running them. The parse controller's group models go first into
 * buildAdjustedFontCss to make the stylesheet. A second pass looks each font file up in the
 * downloaded-fonts cache to decide which files get copy jobs. The sync and async generators take
 * the same steps in the same order; the async one also checks a CancellationToken and writes the
 * stylesheet asynchronously.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Core;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Local;
using NorvoFen.RuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Webbing;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Rendering {
	public sealed class WebFontsRenderJobCreationController {

		/// <summary>
		/// Only the stylesheet is written during generation and listed in Files. The copy and
		/// delete jobs are only described here; the caller runs them.
		/// </summary>
		public sealed class GenerationResult {

			public List<RenderFileOperationJobInfo> JobsToCopy { get; set; }

			public List<RenderFileOperationJobInfo> JobsToDelete { get; set; }

			public List<FileInfo> Files { get; set; }

		}

		private readonly WebProject _project;

		private readonly StoreInformation _storeInformation;

		/// <summary>
		/// Used only to resolve the output folder in getOutputFolderPath.
		/// </summary>
		private readonly RuntimeBusinessLogic.Layouts.Core.Layout _layout;

		/// <summary>
		/// The flavor is logged and the fields are assigned before the flavor count is validated.
		/// </summary>
		public WebFontsRenderJobCreationController(WebProject project, StoreInformation storeInformation, RuntimeBusinessLogic.Layouts.Core.Layout layout) {
			LogAndTraceHelper.LogInfo($"[WFRJCC] Store information output flavor: '{storeInformation.OutputFlavor}'.");

			_project = project;
			_storeInformation = storeInformation;
			_layout = layout;

			// We need to restrict to 1 flavor
			if(storeInformation.OutputFlavorArray.Count() > 1) {
				// Only more than one flavor is rejected, so a store information with an empty
				// flavor array is accepted.
				throw new Exception("Web-Fonts-Job-Creator darf nur mit 1 dedizierten Output-Flavor aufgerufen werden.");
			}
		}

		/// <summary>
		/// The output folder is resolved and created first, because both the stylesheet and every
		/// job path are built from it.
		/// </summary>
		public GenerationResult GenerateJobsAndFiles(Cancelable cancelable = null) {
			GenerationResult result = new GenerationResult {
				JobsToCopy = new List<RenderFileOperationJobInfo>(),
				JobsToDelete = new List<RenderFileOperationJobInfo>(),
				Files = new List<FileInfo>(),
			};

			System.IO.DirectoryInfo ofp = getOutputFolderPath(_storeInformation);
			ofp.CheckCreate();

			WebFontFinalFilesParseController webFontFinalFilesParseController = new WebFontFinalFilesParseController(new RuntimeBusinessLogic.Layouts.Fonts.Local.AdditionalClientSettingsEnvironment(_project), _project.Context.GlobalFolderEnvironment, _project, _project.Context.WebFontsProvider);

			WebFontsFinalFilesDownloadController webFontsFinalFilesDownloadController = new WebFontsFinalFilesDownloadController(new RuntimeBusinessLogic.Layouts.Fonts.Local.AdditionalClientSettingsEnvironment(_project), _project.Context.GlobalFolderEnvironment, _project, _project.Context.WebFontsProvider);

			// This must run before the cache lookups below, since copy jobs are only made for
			// files the cache returns and that exist on disk.
			webFontsFinalFilesDownloadController.CheckDownloadFonts(cancelable);

			DownloadedOtherFontsCache cache = new DownloadedOtherFontsCache(_project.Context.GlobalFolderEnvironment);

			// The models are parsed once and walked twice: once for the stylesheet and once for
			// the copy jobs.
			WebFontFinalGroupModel[] finalGroupModels = webFontFinalFilesParseController.GetModels();
			// The stored "webFonts-AddFontDisplay" value supplies the font-display for every rule.
			// "auto" is passed both as the stored default and as the conversion fallback.
			string fontDisplay = Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToString(Ralvenor.VoyagerLibrary.Tools.Storage.PersistanceHelper.RestoreValue("webFonts-AddFontDisplay", "auto"), "auto");
			List<string> tmpCssList = new List<string>();
			foreach(WebFontFinalGroupModel finalGroupModel in finalGroupModels) {
				cancelable.CheckThrowCancel();

				string localCssText = buildAdjustedFontCss(finalGroupModel, fontDisplay);
				tmpCssList.Add(localCssText);
			}

			FileInfo filePath = ofp.CombineFile("zp-webfonts.css");

			// Three newlines put two blank lines between group blocks. With no groups the text is
			// empty, but the file is still written and listed.
			string newCssText = string.Join(Environment.NewLine + Environment.NewLine + Environment.NewLine, tmpCssList).Trim();

			filePath.WriteAllText(newCssText);

			result.Files.Add(filePath);

			LogAndTraceHelper.LogInfo($"[WFRJCC] Writing file '{filePath}' for store information output flavor: '{_storeInformation.OutputFlavor}'.");

			// Every file already in the folder except the stylesheet gets a delete job, including
			// font files that the copy jobs below may write again. The ToList snapshot is taken
			// after the stylesheet was written.
			foreach(FileInfo fi in ofp.SafeGetFiles().Where(f => !f.Name.EqualsNoCase("zp-webfonts.css")).ToList()) {
				cancelable.CheckThrowCancel();

				RenderFileOperationJobInfo renderFileOperationJobInfo = new RenderFileOperationJobInfo(_project, Webbing.PublishingSettings.FileOperationOriginalType.PlainFileOperation) {
					OperationType = RenderFileOperationType.Delete,
					AbsolutePath1 = fi.FullName,
					IsWebFontJob = true
				};

				LogAndTraceHelper.LogInfo($"[WFRJCC] Storing delete job for file '{fi}' for store information output flavor: '{_storeInformation.OutputFlavor}'.");

				result.JobsToDelete.Add(renderFileOperationJobInfo);
			}

			foreach(WebFontFinalGroupModel finalGroupModel in finalGroupModels) {
				cancelable.CheckThrowCancel();

				// The files of all CSS items in the group are flattened, so one group can produce
				// several copy jobs.
				foreach(WebFontFinalFileModel fileModel in finalGroupModel.CssItems.SelectMany(f => f.Files).ToArray()) {
					FileInfo sourceFilePath = cache.GetFileFromCache(fileModel.GetCacheKey());

					// Files missing from the cache, or whose cached path no longer exists, get no
					// copy job and are silently skipped.
					if(sourceFilePath != null && sourceFilePath.Exists) {
						// Deduplicates by source path, ignoring case, so two cache keys resolving
						// to the same cached file yield a single copy.
						if(!result.JobsToCopy.Any(j => j.OperationType == RenderFileOperationType.Copy && j.AbsolutePath1.EqualsNoCase(sourceFilePath.FullName))) {
							// The target keeps the cached file's own name, which is what the url()
							// entries in the stylesheet are expected to reference.
							FileInfo targetFilePath = ofp.CombineFile(sourceFilePath.Name);

							RenderFileOperationJobInfo renderFileOperationJobInfo = new RenderFileOperationJobInfo(_project, Webbing.PublishingSettings.FileOperationOriginalType.PlainFileOperation) {
								OperationType = RenderFileOperationType.Copy,
								StoreInformation = _storeInformation,
								AbsolutePath1 = sourceFilePath.FullName,
								AbsolutePath2 = targetFilePath.FullName,
								IsWebFontJob = true
							};

							LogAndTraceHelper.LogInfo($"[WFRJCC] Storing copy job for file '{sourceFilePath}' => '{targetFilePath}' for store information output flavor: '{_storeInformation.OutputFlavor}'.");

							result.JobsToCopy.Add(renderFileOperationJobInfo);
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// The token is checked once up front, in every loop iteration, and again for each font
		/// file. The Cancelable is checked per group and per existing file, as in the synchronous
		/// version.
		/// </summary>
		public async Task<GenerationResult> GenerateJobsAndFilesAsync(Cancelable cancelable = null, CancellationToken cancellationToken = default) {
			cancellationToken.ThrowIfCancellationRequested();

			GenerationResult result = new GenerationResult {
				JobsToCopy = new List<RenderFileOperationJobInfo>(),
				JobsToDelete = new List<RenderFileOperationJobInfo>(),
				Files = new List<FileInfo>()
			};

			DirectoryInfo ofp = getOutputFolderPath(_storeInformation);
			ofp.CheckCreate();

			WebFontFinalFilesParseController webFontFinalFilesParseController = new WebFontFinalFilesParseController(new Local.AdditionalClientSettingsEnvironment(_project), _project.Context.GlobalFolderEnvironment, _project, _project.Context.WebFontsProvider);
			WebFontsFinalFilesDownloadController webFontsFinalFilesDownloadController = new WebFontsFinalFilesDownloadController(new Local.AdditionalClientSettingsEnvironment(_project), _project.Context.GlobalFolderEnvironment, _project, _project.Context.WebFontsProvider);

			// The download check is synchronous and only sees the Cancelable; the
			// CancellationToken cannot interrupt it.
			webFontsFinalFilesDownloadController.CheckDownloadFonts(cancelable);

			DownloadedOtherFontsCache cache = new DownloadedOtherFontsCache(_project.Context.GlobalFolderEnvironment);

			WebFontFinalGroupModel[] finalGroupModels = webFontFinalFilesParseController.GetModels();
			string fontDisplay = Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToString(Ralvenor.VoyagerLibrary.Tools.Storage.PersistanceHelper.RestoreValue("webFonts-AddFontDisplay", "auto"), "auto");
			List<string> tmpCssList = new List<string>();

			foreach(WebFontFinalGroupModel finalGroupModel in finalGroupModels) {
				cancelable.CheckThrowCancel();
				cancellationToken.ThrowIfCancellationRequested();

				string localCssText = buildAdjustedFontCss(finalGroupModel, fontDisplay);
				tmpCssList.Add(localCssText);
			}

			FileInfo filePath = ofp.CombineFile("zp-webfonts.css");
			string newCssText = string.Join(Environment.NewLine + Environment.NewLine + Environment.NewLine, tmpCssList).Trim();

			// The target directory is created again before the asynchronous write, even though the
			// output folder was already created above.
			filePath.Directory.CheckCreate();
			await File.WriteAllTextAsync(filePath.FullName, newCssText, cancellationToken).ConfigureAwait(false);

			result.Files.Add(filePath);

			LogAndTraceHelper.LogInfo($"[WFRJCC] Writing file '{filePath}' for store information output flavor: '{_storeInformation.OutputFlavor}'.");

			// Cleanup old files
			foreach(FileInfo fi in ofp.SafeGetFiles().Where(f => !f.Name.EqualsNoCase("zp-webfonts.css")).ToList()) {
				cancelable.CheckThrowCancel();
				cancellationToken.ThrowIfCancellationRequested();

				RenderFileOperationJobInfo renderFileOperationJobInfo = new RenderFileOperationJobInfo(_project, Webbing.PublishingSettings.FileOperationOriginalType.PlainFileOperation) {
					OperationType = RenderFileOperationType.Delete,
					AbsolutePath1 = fi.FullName,
					IsWebFontJob = true
				};

				LogAndTraceHelper.LogInfo($"[WFRJCC] Storing delete job for file '{fi}' for store information output flavor: '{_storeInformation.OutputFlavor}'.");

				result.JobsToDelete.Add(renderFileOperationJobInfo);
			}

			// Copy/DownloadFonts
			foreach(WebFontFinalGroupModel finalGroupModel in finalGroupModels) {
				cancelable.CheckThrowCancel();
				cancellationToken.ThrowIfCancellationRequested();

				foreach(WebFontFinalFileModel fileModel in finalGroupModel.CssItems.SelectMany(f => f.Files).ToArray()) {
					// Only the token is checked per file here; the Cancelable is checked once per
					// group.
					cancellationToken.ThrowIfCancellationRequested();

					FileInfo sourceFilePath = cache.GetFileFromCache(fileModel.GetCacheKey());

					if(sourceFilePath != null && sourceFilePath.Exists) {
						if(!result.JobsToCopy.Any(j => j.OperationType == RenderFileOperationType.Copy && j.AbsolutePath1.EqualsNoCase(sourceFilePath.FullName))) {
							FileInfo targetFilePath = ofp.CombineFile(sourceFilePath.Name);

							RenderFileOperationJobInfo renderFileOperationJobInfo = new RenderFileOperationJobInfo(_project, Webbing.PublishingSettings.FileOperationOriginalType.PlainFileOperation) {
								OperationType = RenderFileOperationType.Copy,
								StoreInformation = _storeInformation,
								AbsolutePath1 = sourceFilePath.FullName,
								AbsolutePath2 = targetFilePath.FullName,
								IsWebFontJob = true
							};

							LogAndTraceHelper.LogInfo($"[WFRJCC] Storing copy job for file '{sourceFilePath}' => '{targetFilePath}' for store information output flavor: '{_storeInformation.OutputFlavor}'.");

							result.JobsToCopy.Add(renderFileOperationJobInfo);
						}
					}
				}
			}

			return result;
		}

		private string buildAdjustedFontCss(RuntimeBusinessLogic.Layouts.Fonts.Local.WebFontFinalGroupModel finalGroupModel, string fontDisplay) {
			// The grouping key is the seven-field value tuple, so descriptors are compared by
			// value. Null fields group together.
			GroupedFiles[] groupedFontsByLanguage = finalGroupModel.CssItems.SelectMany(i => i.Files).ToArray().GroupBy(c => (c.Family, c.Style, c.Weight, c.UnicodeRange, c.Stretch, c.Variant, c.Features))
				.Select(gcs => new GroupedFiles {
					Family = gcs.Key.Family,
					Style = gcs.Key.Style,
					Weight = gcs.Key.Weight,
					UnicodeRange = gcs.Key.UnicodeRange,
					SimplifiedUnicodeRange = WebFontsUnicodeRangeController.MapRangeToType(gcs.Key.UnicodeRange),
					Stretch = gcs.Key.Stretch,
					Variant = gcs.Key.Variant,
					Features = gcs.Key.Features,
					Files = gcs.ToArray()
				}).ToArray();

			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			foreach(GroupedFiles glb in groupedFontsByLanguage) {
				// The simplified range only serves as a readable label comment. A null value
				// interpolates as an empty string.
				appendLine(sb, $"/* {glb.SimplifiedUnicodeRange} */");
				appendLine(sb, "@font-face {");

				// A descriptor is written only when its value is non-empty, so absent properties
				// are omitted rather than emitted as empty declarations.
				appendLineIfNotEmpty(sb, $"    font-family: " + glb.Family + ";", glb.Family);
				appendLineIfNotEmpty(sb, $"    font-style: " + glb.Style + ";", glb.Style);
				appendLineIfNotEmpty(sb, $"    font-weight: " + glb.Weight + ";", glb.Weight);
				appendLineIfNotEmpty(sb, $"    unicode-range: " + glb.UnicodeRange + ";", glb.UnicodeRange);
				appendLineIfNotEmpty(sb, $"    font-feature-settings: " + glb.Features + ";", glb.Features);
				appendLineIfNotEmpty(sb, $"    font-stretch: " + glb.Stretch + ";", glb.Stretch);
				appendLineIfNotEmpty(sb, $"    font-variant: " + glb.Variant + ";", glb.Variant);
				System.Text.StringBuilder sbSrc = new System.Text.StringBuilder();
				// Each entry after the first starts on a new line, indented to line up under the
				// first url().
				foreach(WebFontFinalFileModel file in glb.Files) {
					if(sbSrc.Length > 0) {
						sbSrc.Append(",");
						sbSrc.AppendLine();
						sbSrc.Append("         ");
					}
					string currentFontFileName = file.GetFontFileName();
					sbSrc.Append($"url('{currentFontFileName}') format('{file.FileType.GetCssFormatName()}')");
				}
				appendLineIfNotEmpty(sb, $"    src: {sbSrc};", sbSrc.ToString().Trim());
				// font-display is emitted only when the stored setting is non-empty.
				appendLineIfNotEmpty(sb, $"    font-display: " + fontDisplay + ";", fontDisplay);
				appendLine(sb, "}");
			}

			// Trimming drops the final newline, so blocks joined by the caller are separated
			// exactly by the caller's separator.
			string ret = sb.ToString().Trim();

			return ret;
		}

		/// <summary>
		/// The caller always builds the full line; the separate test value decides whether it is
		/// appended.
		/// </summary>
		private static void appendLineIfNotEmpty(System.Text.StringBuilder sb, string line, string test) {
			if(!string.IsNullOrEmpty(test)) {
				sb.AppendLine(line);
			}
		}

		private static void appendLine(System.Text.StringBuilder sb, string line) {
			sb.AppendLine(line);
		}

		/// <summary>
		/// Resolves the folder by asking the page manager where a temporary, in-memory page
		/// "/media/fonts/font.woff2" would be published. That page sits in the first active,
		/// visible project folder, and the path is resolved for this layout and store. Only the
		/// directory of that path is kept.
		/// </summary>
		private DirectoryInfo getOutputFolderPath(StoreInformation storeInformation) {
			return _project.PageManager.GetAbsolutePageOutputFilePath(new WebPage(_project.PageManager) {
				IsTemporaryInMemoryOnly = true,
				FolderName = "/media/fonts",
				FileName = "font.woff2",
				FileType = ".woff2",
				ProjectFolder = _project.PageManager.GetFirstProjectFolder(PageActiveMode.Active, PageVisibleMode.Visible)
			}, _layout, storeInformation).Directory;
		}

		/// <summary>
		/// Holds one group's descriptors plus all files sharing them, as built in
		/// buildAdjustedFontCss.
		/// </summary>
		private sealed class GroupedFiles {

			public string Family { get; set; }

			public string Style { get; set; }

			public string Weight { get; set; }

			public string UnicodeRange { get; set; }

			/// <summary>
			/// Derived from UnicodeRange via WebFontsUnicodeRangeController; it is not part of the
			/// grouping key.
			/// </summary>
			public FontUnicodeRangeType? SimplifiedUnicodeRange { get; set; }

			public string Stretch { get; set; }

			public string Variant { get; set; }

			public string Features { get; set; }

			public WebFontFinalFileModel[] Files { get; set; }

		}

	}
}
