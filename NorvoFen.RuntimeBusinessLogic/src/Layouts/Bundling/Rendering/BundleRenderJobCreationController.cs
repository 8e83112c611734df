/*
 * Turns a set of bundle sources into render file jobs, one pass per output flavor. For each flavor
 * it walks every expanded source file of every bundle. Files the bundle wants and can bundle for
 * that flavor are merged into a single JS bundle job, or into one CSS job per trimmed media value.
 * Every other file gets its own copy job into the flavor's template media folder. Merged jobs are
 * created and added to the result on their first file, but their source path arrays are only
 * filled after all bundles are walked, by sorting the collected files on their bundle's order
 * position.
 */
using System.Linq;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Bundling.Rendering
{
	// Bundle render job creation logic.
	public sealed class BundleRenderJobCreationController
	{
		/// <summary>
		/// Passed on to BundleRenderSourceCollectionController when no bundles are given, and used
		/// for the web project whose output settings give each flavor's template media folder.
		/// </summary>
		private RuntimeBusinessLogic.Layouts.Scopes.FolderScopeSearchContext searchContext;

		////constructor
		public BundleRenderJobCreationController(RuntimeBusinessLogic.Layouts.Scopes.FolderScopeSearchContext searchContext)
		{
			this.searchContext = searchContext;
		}

		////public
		public System.Collections.Generic.List<RuntimeBusinessLogic.Rendering.FileOperations.RenderFileOperationJobInfo> GenerateJobs(Ralvenor.VoyagerLibrary.Common.IO.Cancelable cancelable, RuntimeBusinessLogic.Rendering.Flavoring.StoreInformation storeInformation, BundleSourceInfo[] alternativeBundles = null)
		{
			////get bundles
			var bundles = alternativeBundles ?? new BundleRenderSourceCollectionController(this.searchContext).GetBundles(cancelable);

			////result
			System.Collections.Generic.List<RuntimeBusinessLogic.Rendering.FileOperations.RenderFileOperationJobInfo> joblist = new System.Collections.Generic.List<RuntimeBusinessLogic.Rendering.FileOperations.RenderFileOperationJobInfo>();

			////loop output flavors
			storeInformation ??= RuntimeBusinessLogic.Rendering.Flavoring.StoreInformation.All;
			// storeInformation was set to All just above when null. Each iteration starts with
			// fresh job and sort-info state, so merged jobs are never shared between flavors.
			foreach (RuntimeBusinessLogic.Rendering.Flavoring.OutputFlavor flavor in storeInformation?.OutputFlavorArray ?? RuntimeBusinessLogic.Rendering.Flavoring.StoreInformation.All.OutputFlavorArray)
			{
				////helper job infos
				RuntimeBusinessLogic.Rendering.FileOperations.RenderFileOperationJobInfo jsJob = null;
				// CSS jobs and their sort lists are keyed by the trimmed media value, so bundles
				// with media "print" and " print " share one job, and a null media shares a key
				// with a blank one.
				System.Collections.Generic.Dictionary<string, RuntimeBusinessLogic.Rendering.FileOperations.RenderFileOperationJobInfo> cssJobs = new System.Collections.Generic.Dictionary<string, RuntimeBusinessLogic.Rendering.FileOperations.RenderFileOperationJobInfo>();
				// Stays null until the first bundled JS file appears; being non-null after the
				// bundle loop is what shows that jsJob was created.
				System.Collections.Generic.List<TempBundleSortInfo> jsSortInfos = null;
				System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<TempBundleSortInfo>> cssSortInfos = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<TempBundleSortInfo>>();

				////loop bundles
				foreach (BundleSourceInfo bundle in bundles)
				{
					////loop files
					foreach (System.IO.FileInfo sourceFileInfo in bundle.GetExpandedSourceFilePaths())
					{
						// Checked once per source file, before any job is built for it.
						NorvoFen.CommonInterfaces.CancelHelper.CheckThrowCancel(cancelable, null);

						////filter flavors
						if (bundle.WantAndCanBundle(sourceFileInfo.FullName, flavor))
						{
							////bundled files have specific filenames
							string fileName;
							// Example: a .less file in a bundle with media "screen" is merged into
							// bundle-screen.css, the same file with no media into bundle.css, and
							// any .js file into bundle.js whatever its media.
							string media = (bundle.Media ?? string.Empty).Trim();
							if (sourceFileInfo.FullName.EndsWithNoCase(".js"))
							{
								fileName = "bundle.js";
							}
							else if (sourceFileInfo.FullName.EndsWithNoCase(".css") || sourceFileInfo.FullName.EndsWithNoCase(".less"))
							{
								fileName = !string.IsNullOrEmpty(media) ? "bundle-" + media + ".css" : "bundle.css";
							}
							else
							{
								// A file that is neither .js, .css nor .less cannot be merged, so
								// a bundle asking to merge one stops the whole job generation.
								throw new RuntimeBusinessLogic.Common.ZpRuntimeBusinessLogicException("Unbekannter Dateityp „" + sourceFileInfo.Extension + "“ beim Bundle-Erstellen.");
							}
							// Uses a flavor-specific clone of the store information, so each
							// flavor writes its merged file into its own media folder.
							string targetPath = ZspPathHelper.Combine(this.searchContext.WebProject.SettingsOutput.GetOutputTemplateMediaFolder(storeInformation?.CloneAsOutputFlavor(flavor)).FullName, fileName);

							////source file is JS
							if (sourceFileInfo.FullName.EndsWithNoCase(".js"))
							{
								////new JS job needed
								if (jsJob == null)
								{
									// AbsolutePath1 stays null because a merged job has many
									// sources; these are written to AbsolutePaths1 after the
									// bundle loop.
									jsJob = new RuntimeBusinessLogic.Rendering.FileOperations.RenderFileOperationJobInfo(this.searchContext.WebProject, RuntimeBusinessLogic.Webbing.PublishingSettings.FileOperationOriginalType.Template)
									{
										StoreInformation = storeInformation?.CloneAsOutputFlavor(flavor),
										OperationType = RuntimeBusinessLogic.Rendering.FileOperations.RenderFileOperationType.Bundle,
										IsBasedOnBundle = true,
										AbsolutePath1 = null,
										AbsolutePath2 = targetPath,
										Tag = new System.Collections.Generic.List<BundleSourceInfo>()
									};
									// Added on the first bundled JS file, so the job's place in
									// the result follows that file even though its source list is
									// completed later.
									joblist.Add(jsJob);

									////sorting info
									jsSortInfos = new System.Collections.Generic.List<TempBundleSortInfo>()
									{
										new TempBundleSortInfo()
										{
											Bundle = bundle,
											SourceFilePath = sourceFileInfo,
											RelativeSourceFilePath = bundle.GetRelativeFilePath(sourceFileInfo)
										}
									};
								}
								////existing JS job found
								else
								{
									////sorting info
									TempBundleSortInfo newSortInfo = new TempBundleSortInfo()
									{
										Bundle = bundle,
										SourceFilePath = sourceFileInfo,
										RelativeSourceFilePath = bundle.GetRelativeFilePath(sourceFileInfo)
									};
									// Files are de-duplicated by relative path, ignoring case: if
									// two bundles both contain scripts/app.js, only the first one
									// met stays in the merge, yet the second bundle is still added
									// to the job's Tag below.
									if (!jsSortInfos.Any(j => j.RelativeSourceFilePath.EqualsNoCase(newSortInfo.RelativeSourceFilePath)))
									{
										jsSortInfos.Add(newSortInfo);
									}
								}

								////store parent bundle for fourther analysis in other steps
								((System.Collections.Generic.List<BundleSourceInfo>)jsJob.Tag).Add(bundle);
							}
							////source file is CSS
							else if (sourceFileInfo.FullName.EndsWithNoCase(".css") || sourceFileInfo.FullName.EndsWithNoCase(".less"))
							{
								////new CSS job needed
								if (!cssJobs.ContainsKey((bundle.Media ?? string.Empty).Trim()))
								{
									cssJobs[(bundle.Media ?? string.Empty).Trim()] = new RuntimeBusinessLogic.Rendering.FileOperations.RenderFileOperationJobInfo(this.searchContext.WebProject, RuntimeBusinessLogic.Webbing.PublishingSettings.FileOperationOriginalType.Template)
									{
										StoreInformation = storeInformation?.CloneAsOutputFlavor(flavor),
										OperationType = RuntimeBusinessLogic.Rendering.FileOperations.RenderFileOperationType.Bundle,
										IsBasedOnBundle = true,
										AbsolutePath1 = null,
										AbsolutePath2 = targetPath,
										Tag = new System.Collections.Generic.List<BundleSourceInfo>()
									};
									joblist.Add(cssJobs[(bundle.Media ?? string.Empty).Trim()]);

									////sorting info
									cssSortInfos[(bundle.Media ?? string.Empty).Trim()] = new System.Collections.Generic.List<TempBundleSortInfo>()
									{
										new TempBundleSortInfo()
										{
											Bundle = bundle,
											SourceFilePath = sourceFileInfo,
											RelativeSourceFilePath = bundle.GetRelativeFilePath(sourceFileInfo)
										}
									};
								}
								else
								{
									////sorting info
									TempBundleSortInfo newSortInfo = new TempBundleSortInfo()
									{
										Bundle = bundle,
										SourceFilePath = sourceFileInfo,
										RelativeSourceFilePath = bundle.GetRelativeFilePath(sourceFileInfo)
									};
									// The same case-insensitive de-duplication as for JS, but
									// within one media key, so one file may appear in both
									// bundle-print.css and bundle.css.
									if (!cssSortInfos[(bundle.Media ?? string.Empty).Trim()].Any(j => j.RelativeSourceFilePath.EqualsNoCase(newSortInfo.RelativeSourceFilePath)))
									{
										cssSortInfos[(bundle.Media ?? string.Empty).Trim()].Add(newSortInfo);
									}
								}

								////store parent bundle for fourther analysis in other steps
								((System.Collections.Generic.List<BundleSourceInfo>)cssJobs[(bundle.Media ?? string.Empty).Trim()].Tag).Add(bundle);
							}
							////unexpected file extension
							else
							{
								throw new RuntimeBusinessLogic.Common.ZpRuntimeBusinessLogicException("Unerwarteter Dateityp „" + sourceFileInfo.Extension + "“.");
							}
						}
						else
						{
							////copy directly
							string relativeFilePath = bundle.GetRelativeFilePath(sourceFileInfo.FullName);
							string pTargetPath = ZspPathHelper.Combine(this.searchContext.WebProject.SettingsOutput.GetOutputTemplateMediaFolder(storeInformation?.CloneAsOutputFlavor(flavor)).FullName, relativeFilePath);
							if (pTargetPath.EndsWithNoCase(".less"))
							{
								// Unmerged files keep their path relative to the bundle under the
								// flavor's media folder, and a .less source gets a .css target,
								// e.g. styles/site.less becomes styles/site.css.
								pTargetPath = ZspPathHelper.ChangeExtension(pTargetPath, ".css");
							}
							// Each unmerged file gets its own Copy job with both source and target
							// set and a Tag holding just its bundle; no de-duplication happens
							// here, so a file met in two bundles yields two copy jobs.
							RuntimeBusinessLogic.Rendering.FileOperations.RenderFileOperationJobInfo copyJob = new RuntimeBusinessLogic.Rendering.FileOperations.RenderFileOperationJobInfo(this.searchContext.WebProject, RuntimeBusinessLogic.Webbing.PublishingSettings.FileOperationOriginalType.Template)
							{
								StoreInformation = storeInformation?.CloneAsOutputFlavor(flavor),
								OperationType = RuntimeBusinessLogic.Rendering.FileOperations.RenderFileOperationType.Copy,
								IsBasedOnBundle = true,
								AbsolutePath1 = sourceFileInfo.FullName,
								AbsolutePath2 = pTargetPath,
								Tag = new System.Collections.Generic.List<BundleSourceInfo>()
							};
							((System.Collections.Generic.List<BundleSourceInfo>)copyJob.Tag).Add(bundle);
							joblist.Add(copyJob);
						}
					}
				}

				////sort file sources
				if (jsSortInfos != null)
				{
					////handle JS item
					jsSortInfos.Sort(sortTempBundleInfos);
					// Sorting uses only the owning bundle's OrderPosition, so files from a bundle
					// at position 1 come before files from one at position 5 in the merged output.
					jsJob.AbsolutePaths1 = jsSortInfos.Select(j => j.SourceFilePath.FullName).ToArray();
				}
				////handle CSS items
				foreach (string key in cssSortInfos.Keys)
				{
					cssSortInfos[key].Sort(sortTempBundleInfos);
					// Each key in cssSortInfos was set together with the same key in cssJobs, so
					// this lookup always finds a job.
					cssJobs[key].AbsolutePaths1 = cssSortInfos[key].Select(j => j.SourceFilePath.FullName).ToArray();
				}
			}

			// Jobs from all flavors come back in one list, in the order they were created.
			return joblist;
		}


		////static methods
		private static int sortTempBundleInfos(TempBundleSortInfo x, TempBundleSortInfo y)
		{
			// Ascending order of bundle position; file paths are not compared.
			return x.Bundle.OrderPosition.CompareTo(y.Bundle.OrderPosition);
		}


		////sub classes
		// Nested helper type.
		private sealed class TempBundleSortInfo
		{
			/// <summary>
			/// Kept so the sort can read the owning bundle's OrderPosition.
			/// </summary>
			public BundleSourceInfo Bundle { get; set; }

			/// <summary>
			/// Its full name becomes an entry of the merged job's AbsolutePaths1.
			/// </summary>
			public System.IO.FileInfo SourceFilePath { get; set; }

			/// <summary>
			/// Used only as the case-insensitive de-duplication key.
			/// </summary>
			public string RelativeSourceFilePath { get; set; }
		}
	}
}
