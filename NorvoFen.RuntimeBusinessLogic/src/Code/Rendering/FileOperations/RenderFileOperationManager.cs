/*
 * Turns project asset, template and page changes into queued file copy and delete jobs stored in
 * the RenderFileOperationJob table, and then carries those jobs out against the file system. The
 * Generate methods only build job lists, and the matching Add methods store them. The
 * DetectAndMark methods compare files against a change tracker and queue copies for whatever
 * changed. ProcessJobs drains the queue oldest first, hands each copy or delete to the injected
 * implementation, reports progress to the optional notify sink, and queues a matching publish job
 * on a lazily created publish manager. Every query sees only rows whose VersioningVersion is
 * NonVersioned or the version given at construction.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.FileOperations {
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.IO;
	using System.Windows.Forms;
	
	using Zeta.EnterpriseLibrary;
	using Zeta.EnterpriseLibrary.Collections.Specialized;
	using Zeta.EnterpriseLibrary.Common;
	using Zeta.EnterpriseLibrary.Common.IO;
	using Zeta.EnterpriseLibrary.Data;
	using Zeta.EnterpriseLibrary.Data.Base;
	using Zeta.EnterpriseLibrary.Data.Caching;
	using Zeta.EnterpriseLibrary.Data.DataSetFacility;
	using Zeta.EnterpriseLibrary.Data.Parameters;
	using Zeta.EnterpriseLibrary.Tools;
	using Zeta.EnterpriseLibrary.Windows.Forms;
	using Zeta.EnterpriseLibrary.Data.Querying;
	using Zeta.EnterpriseLibrary.Data.Querying.CustomCommands;
	using Zeta.EnterpriseLibrary.Data.Querying.MacroExpansion;
	
	using NorvoFen.PlugInConnector;
	
	using NorvoFen.RuntimeBase.Code.Collections;
	using NorvoFen.RuntimeBase.Code.Model;
	using NorvoFen.RuntimeBase.Code.Sys;

	using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
	using NorvoFen.RuntimeBusinessLogic.Code.Publishing;
	using NorvoFen.RuntimeBusinessLogic.Code.Sys;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets.Directors;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Folders;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Managers;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages.Processing;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages.Directors;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Queue;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Queue.Directors;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Rendering;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Rendering.RenderProject;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Translators;
	using NorvoFen.RuntimeBusinessLogic.Properties;
	
	using NorvoFen.RuntimeBusinessLogic;

	public class RenderFileOperationManager : WebFileOperationManagerBase, IDisposable {
		#region Members
		/// <summary>
		/// Receives the actual copy and delete calls in ProcessJob. It is dereferenced there
		/// without a null check, so it must be set before any job is processed.
		/// </summary>
		private IRenderFileOperationImplementation _implementation;
		/// <summary>
		/// Optional. When it is null, no notifications are sent, no warnings are logged, and plain
		/// copies never overwrite an existing target.
		/// </summary>
		private IRenderFileOperationManagerNotifySink _notifySink;
		/// <summary>
		/// Created on first use by PublishManager or handed in by the constructor. In both cases
		/// this instance disposes it.
		/// </summary>
		private PublishFileOperationManager _publishManager;
		/// <summary>
		/// Decides which version slice of the job table this manager reads, writes and clears,
		/// together with the NonVersioned rows.
		/// </summary>
		private readonly VersioningVersion _versioningVersion;

		#endregion
		#region Construction
		/// <summary>
		/// The publish manager is left null here and is only created when a processed job first
		/// needs it.
		/// </summary>
		public RenderFileOperationManager(WebProject webProject, VersioningVersion versioningVersion) : base(webProject) {
			this._versioningVersion=versioningVersion;
		}

		/// <summary>
		/// Takes over the given publish manager, which doDispose will later dispose.
		/// </summary>
		public RenderFileOperationManager(WebProject webProject, PublishFileOperationManager publishFileOperationManager, VersioningVersion versioningVersion) : base(webProject) {
			this._versioningVersion=versioningVersion;
			this._publishManager=publishFileOperationManager;
		}

		/// <summary>
		/// Goes through the same cleanup as Dispose for instances that are never disposed
		/// explicitly.
		/// </summary>
		~RenderFileOperationManager() {
			this.doDispose();
		}

		public void Dispose() {
			this.doDispose();
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Nulling the field makes repeated calls do nothing. A later PublishManager access would
		/// build a fresh manager.
		/// </summary>
		private void doDispose() {
			if(this._publishManager!=null) {
				this._publishManager.Dispose();
				this._publishManager=null;
			}
		}
		#endregion
		#region Operations
		/// <summary>
		/// Returns every queued job of both version slices, ordered by ID. A null table gives an
		/// empty collection.
		/// </summary>
		public RenderFileOperationJobInfoCollection GetAllDirtyJobs() {
			DataTable table=WebProject.DataQuerier.ExecuteTable(string.Format(@"SELECT * 
					FROM [RenderFileOperationJob]
					WHERE ([VersioningVersion]={0} OR [VersioningVersion]={1})
					ORDER BY [ID]", (int)VersioningVersion.NonVersioned, (int)this._versioningVersion), 
				new DataCacheInformation("RenderFileOperationJob"));

			RenderFileOperationJobInfoCollection col=new RenderFileOperationJobInfoCollection();
			if(table!=null) {
				foreach(DataRow row in table.Rows) {
					RenderFileOperationJobInfo info=new RenderFileOperationJobInfo(WebProject);
					info.Load(row);
					col.Add(info);
				}
			}

			return col;
		}

		/// <summary>
		/// Like the parameterless overload, but limited to one operation type and, optionally, to a
		/// set of original types.
		/// </summary>
		public RenderFileOperationJobInfoCollection GetAllDirtyJobs(RenderFileOperationType operationType, params FileOperationOriginalType[] originalTypes) {
			string modifiers=string.Empty;
			// With an empty array, modifiers stays empty and no OriginalType filter is added. With
			// types A and B it becomes " AND ( [OriginalType]=A OR [OriginalType]=B ) ", which
			// slots into the {3} placeholder below.
			if(originalTypes.Length>0) {
				foreach(FileOperationOriginalType type in originalTypes) {
					if(!string.IsNullOrEmpty(modifiers)) {
						modifiers+=" OR ";
					}
					modifiers+=string.Format("[OriginalType]={0}", (int)type);
				}
				modifiers=string.Format(" AND ( {0} ) ", modifiers);
			}
			
			DataTable table=WebProject.DataQuerier.ExecuteTable(string.Format(@"SELECT * 
					FROM [RenderFileOperationJob]
					WHERE [Type]={0}
					AND ([VersioningVersion]={1} OR [VersioningVersion]={2})
					{3}
					ORDER BY [ID]", (int)operationType, (int)VersioningVersion.NonVersioned, (int)this._versioningVersion, modifiers),
				new DataCacheInformation("RenderFileOperationJob"));

			RenderFileOperationJobInfoCollection col=new RenderFileOperationJobInfoCollection();
			if(table!=null) {
				foreach(DataRow row in table.Rows) {
					RenderFileOperationJobInfo info=new RenderFileOperationJobInfo(WebProject);
					info.Load(row);
					col.Add(info);
				}
			}

			return col;
		}

		/// <summary>
		/// Same selection as GetAllDirtyJobs, but reads only the ID column into an integer list in
		/// ID order.
		/// </summary>
		public IntCollection GetAllDirtyJobIDs() {
			DataTable table=WebProject.DataQuerier.ExecuteTable(string.Format(@"SELECT [ID]
					FROM [RenderFileOperationJob]
					WHERE ([VersioningVersion]={0} OR [VersioningVersion]={1})
					ORDER BY [ID]", (int)VersioningVersion.NonVersioned, (int)this._versioningVersion), 
				new DataCacheInformation("RenderFileOperationJob"));

			IntCollection col=new IntCollection();
			if(table!=null) {
				foreach(DataRow row in table.Rows) {
					int dummy;
					DBHelper.ReadField(out dummy, row["ID"]);
					col.Add(dummy);
				}
			}

			return col;
		}

		/// <summary>
		/// ID-only counterpart of the filtered GetAllDirtyJobs. It builds the OriginalType clause
		/// the same way, so an empty type array means no type filter.
		/// </summary>
		public IntCollection GetAllDirtyJobIDs(RenderFileOperationType operationType, params FileOperationOriginalType[] originalTypes) {
			string modifiers=string.Empty;
			if(originalTypes.Length>0) {
				foreach(FileOperationOriginalType type in originalTypes) {
					if(!string.IsNullOrEmpty(modifiers)) {
						modifiers+=" OR ";
					}

					modifiers+=string.Format("[OriginalType]={0}", (int)type);
				}
				modifiers=string.Format(" AND ( {0} ) ", modifiers);
			}

			DataTable table=WebProject.DataQuerier.ExecuteTable(string.Format(@"SELECT [ID] 
					FROM [RenderFileOperationJob]
					WHERE [Type]={0}
					AND ([VersioningVersion]={1} OR [VersioningVersion]={2})
					{3}
					ORDER BY [ID]", (int)operationType, (int)VersioningVersion.NonVersioned, (int)this._versioningVersion, modifiers),
				new DataCacheInformation("RenderFileOperationJob"));

			IntCollection col=new IntCollection();
			if(table!=null) {
				foreach(DataRow row in table.Rows) {
					int dummy;
					DBHelper.ReadField(out dummy, row["ID"]);
					col.Add(dummy);
				}
			}

			return col;
		}

		/// <summary>
		/// Drains the queue one row at a time, always choosing the oldest Date and breaking ties by
		/// ID. The loop only ends when the query returns no row, so each processed job must
		/// actually be removed by info.Delete. If ProcessJob throws, the row stays and will be
		/// selected again on the next run. Rows of any other operation type are loaded and deleted
		/// without doing anything.
		/// </summary>
		public void ProcessJobs() {
			while(true) {
				DataRow row=WebProject.DataQuerier.ExecuteRow(string.Format(@"SELECT TOP 1 *
						FROM [RenderFileOperationJob] 
						WHERE ([VersioningVersion]={0} OR [VersioningVersion]={1})
						ORDER BY [Date] ASC, [ID] ASC", (int)VersioningVersion.NonVersioned, (int)this._versioningVersion), new DataCacheInformation("RenderFileOperationJob"));

				if(row==null) {
					break;
				}

				RenderFileOperationJobInfo info=new RenderFileOperationJobInfo(WebProject);
				info.Load(row);
				this.ProcessJob(info);
				info.Delete();
			}
		}

		/// <summary>
		/// Handles a job by its operation type. Copy and Delete are the only branches; any other
		/// type falls through with no effect.
		/// </summary>
		public void ProcessJob(RenderFileOperationJobInfo job) {

			string sourceFilePath=job.AbsolutePath1;
			if(job.OperationType==RenderFileOperationType.Copy) {
				// A missing source produces only a warning through the sink's log target, and no
				// publish job is queued for it.
				if(File.Exists(sourceFilePath)) {
					if(this._notifySink!=null) {
						this._notifySink.OnProcessCopy(job);
					}

					string absolutePath2=job.AbsolutePath2;
			
					// Both paths are lowercased and trimmed just for this comparison. For example,
					// "C:\Out\A.png" and "c:\out\a.png " count as the same file, so no copy
					// happens, though a publish job is still queued below.
					string sourceFilePath2=sourceFilePath.ToLowerInvariant().Trim();
					string absolutePath22=absolutePath2.ToLowerInvariant().Trim();
			
					bool success=false;
					if(sourceFilePath2!=absolutePath22) {
						// PDF jobs only do work when the source is newer than the target or the
						// sink asks for a copy. Otherwise success stays false, and neither the
						// skipped nor the processed notification fires.
						if(job.ConvertToPdf) {
							if(ProducerFileHelper.IsFileOneNewerThanFileTwo(sourceFilePath, absolutePath2) || (this._notifySink!=null && this._notifySink.QueryWantCopyFile(job))) {
								string extension=Path.GetExtension(sourceFilePath);
								// The generator is chosen by the source file's extension, for
								// example ".docx".
								IPdfGenerator generator=AppHost.Host.Current.PlugInManager.GetPdfGeneratorPlugInForExtension(extension);

								// With no generator for that extension, the file is copied as it
								// is with overwrite forced on, since the newer-or-wanted check
								// above has already passed.
								if(generator==null) {
									success=this._implementation.DoCopyFile(new FileInfo(sourceFilePath), new FileInfo(absolutePath2), true);
									if(!success) {
										if(this._notifySink!=null) {
											this._notifySink.OnSkippedUnchangedCopyFile(job);
										}
									}
								}
								else {
									// The generator writes straight to the target path. The
									// state-change notification then tells other listeners which
									// source produced which file, and for which version.
									generator.Host=this.PlugInHost;
									generator.GeneratePdf(sourceFilePath, absolutePath2);

									var notifiedInfo=new PdfGeneratedNotifyInfo {
										SourceFilePathGeneratedFrom=sourceFilePath,
										DestinationFilePathWrittenTo=absolutePath2,
										Version=this._versioningVersion,
									};

									AppHost.Host.Current.NotifyStateChanged("PdfGenerated", notifiedInfo);

									success=true;
								}
							}
						}
						else {
							// Without a sink, overwrite is false, so an existing target is left
							// alone, and the implementation's false result is reported as a
							// skipped unchanged copy.
							bool overwrite=this._notifySink!=null && this._notifySink.QueryWantCopyFile(job);
							success=this._implementation.DoCopyFile(new FileInfo(sourceFilePath), new FileInfo(absolutePath2), overwrite);
							
							if(!success) {
								if(this._notifySink!=null) {
									this._notifySink.OnSkippedUnchangedCopyFile(job);
								}
							}
						}
					}

					// The processed notification is sent only for a real copy or a PDF generation,
					// never for skipped or same-path jobs.
					if(success) {
						if(this._notifySink!=null) {
							this._notifySink.OnProcessedCopy(job);
						}
					}

					{
						// The publish copy job is queued whenever the source exists, whatever the
						// outcome above, so publishing always sees the target path.
						PublishFileOperationJobInfo jobPublish=new PublishFileOperationJobInfo(job);
						this.PublishManager.AddTodoJobCopy(new FileInfo(absolutePath2), jobPublish);
					}
				}
				else {
					ILogTargetSimple target=this._notifySink!=null ? this._notifySink.LogTarget : null;
					if(target!=null) {
						target.LogWarning(string.Format(Resources.SR_RenderFileOperationManager_ProcessJob_SkippingNonexistingFile, Path.GetFileName(sourceFilePath)));
					}
				}
					
			}
			else if(job.OperationType==RenderFileOperationType.Delete) {
				// The before and after notifications bracket the delete even when the file is
				// already gone.
				if(this._notifySink!=null) {
					this._notifySink.OnProcessDelete(job);
				}

				if(File.Exists(sourceFilePath)) {
					this._implementation.DoDeleteFile(new FileInfo(sourceFilePath));
				}

				if(this._notifySink!=null) {
					this._notifySink.OnProcessedDelete(job);
				}
				
				{
					// The publish delete job is queued on every delete job, so publishing removes
					// the file even if it was already missing locally.
					var jobPublish=new PublishFileOperationJobInfo(job);
					this.PublishManager.AddTodoJobDelete(new FileInfo(sourceFilePath), jobPublish);
				}
			}
		}

		/// <summary>
		/// Checks each file directly in the media images folder, not its subfolders, against the
		/// change tracker, and queues copy jobs for changed ones. The file is marked only after its
		/// jobs are stored, so if storing fails, the file is found again on the next run. If no
		/// asset matches a file name, the generator gets a null asset and queues nothing, yet the
		/// file is still marked.
		/// </summary>
		public void DetectAndMarkModifiedImageAssets() {
			WebFileChangeManager changeMan=new WebFileChangeManager(WebProject);

			FileInfo[] files=WebProject.Settings.MediaImagesFolder.GetFiles();
			int index=0;
			foreach(FileInfo file in files) {
				index++;
				if(this.RenderGui!=null) {
					this.RenderGui.SetCompleteProgressText(string.Format(Resources.Str_RenderFileOperationManager_CopyingAllImageFile, index, file.Name));
				}

				if(changeMan.HasFileChanged(file)) {
					WebImageAsset asset=WebProject.AssetManager.GetImageAssetByFileName(file.FullName, VersioningVersion.CurrentVersion);
					this.AddTodoJobCopyImageAsset(asset);
					changeMan.MarkFileAsChanged(file);
				}
			}
		}

		/// <summary>
		/// Covers two sources in turn: every file under the media files folder, scanned
		/// recursively, and then the dynamically linked file assets of the current version. A file
		/// that appears in both can be queued twice if it counts as changed at each check.
		/// </summary>
		public void DetectAndMarkModifiedFileAssets() {
			WebFileChangeManager changeMan=new WebFileChangeManager(WebProject);

			this.doCheckForWebAssetFileChanges(changeMan, WebProject.Settings.MediaFilesFolder.FullName);

			IntCollection assetIDs=WebProject.AssetManager.GetAllDynamicallyLinkedFileAssetIDs(VersioningVersion.CurrentVersion);
			if(assetIDs!=null) {
				int index=0;
				foreach(int assetID in assetIDs) {
					index++;
					
					WebFileAsset asset=WebProject.AssetManager.GetFileAssetByID(assetID, VersioningVersion.CurrentVersion);
					FileInfo file=asset.SourceFilePath;

					if(this.RenderGui!=null) {
						this.RenderGui.SetCompleteProgressText(string.Format(Resources.Str_RenderFileOperationManager_ProcessingFile, index, file.Name));
					}

					if(changeMan.HasFileChanged(file)) {
						this.AddTodoJobCopyFileAsset(asset);
						changeMan.MarkFileAsChanged(file);
					}
				}
			}
		}

		/// <summary>
		/// Each file of every folder asset is checked and marked with the asset ID as an extra key.
		/// Check and mark must pass the same key to refer to the same tracking entry.
		/// </summary>
		public void DetectAndMarkModifiedFolderAssets() {
			WebFileChangeManager changeMan=new WebFileChangeManager(WebProject);

			WebFolderAssetCollection folderAssets=WebProject.AssetManager.GetAllFolderAssets();
			if(folderAssets!=null) {
				foreach(WebFolderAsset asset in folderAssets) {
					string[] filePaths=WebProject.AssetManager.GetAllDynamicFolderPaths(asset);

					if(filePaths!=null) {
						foreach(string filePath in filePaths) {
							if(changeMan.HasFileChanged(new FileInfo(filePath), Convert.ToString(asset.ID))) {
								this.AddTodoJobCopyFolderAsset(filePath, asset);
								changeMan.MarkFileAsChanged(new FileInfo(filePath), Convert.ToString(asset.ID));
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Scans every active template link's media folder, including subfolders, and skips system
		/// or hidden files. A file is queued when the tracker reports a change or when the output
		/// copy is older than the source.
		/// </summary>
		public void DetectAndMarkModifiedTemplateAssets() {
			WebFileChangeManager changeMan=new WebFileChangeManager(WebProject);

			WebSettingsTemplateLink[] templateLinks=WebProject.Settings.ActiveTemplateLinks;

			foreach(WebSettingsTemplateLink templateLink in templateLinks) {
				DirectoryInfo templateFolder=templateLink.TemplateProject.Settings.MediaFolder;

				FileInfo[] files=templateFolder.GetFiles("*.*", SearchOption.AllDirectories);
				int index=0;
				foreach(FileInfo file in files) {
					if(ProducerFileHelper.IsSystemOrHiddenFile(file, this.WebProject.AdditionalFileSubStringsToTreatAsSystemOrHidden)==false) {
						index++;
						if(this.RenderGui!=null) {
							this.RenderGui.SetCompleteProgressText(string.Format(Resources.Str_RenderFileOperationManager_ProcessingTemplateFile, index, file.Name));
						}

						// The freshness check looks in the output media folder by bare file name.
						// A missing output file reports a LastWriteTime in 1601, so it always
						// counts as older and the file is queued.
						FileInfo outputFile=new FileInfo(PathHelper.Combine(templateLink.OutputTemplateMediaFolder.FullName, file.Name));
						if(changeMan.HasFileChanged(file) || outputFile.LastWriteTime<file.LastWriteTime) {
							this.AddTodoJobCopyTemplateAsset(templateFolder, file, templateLink);
							changeMan.MarkFileAsChanged(file);
						}
					}
				}
			}
		}

		/// <summary>
		/// Picks the generator by runtime type, checking WebFileAsset first. Any other asset kind
		/// yields an empty collection.
		/// </summary>
		public RenderFileOperationJobInfoCollection GenerateTodoJobCopyAsset(WebAsset item) {
			if(item is WebFileAsset) {
				return this.GenerateTodoJobCopyFileAsset(item as WebFileAsset);
			}
			if(item is WebImageAsset) {
				return this.GenerateTodoJobCopyImageAsset(item as WebImageAsset);
			}
			return new RenderFileOperationJobInfoCollection();
		}
		
		/// <summary>
		/// Builds one copy job per active template link that does not share asset files, plus the
		/// primary link. With links A (primary, shared), B (shared) and C (not shared), jobs are
		/// made for A and C only. A null or empty asset gives an empty collection.
		/// </summary>
		public RenderFileOperationJobInfoCollection GenerateTodoJobCopyFileAsset(WebFileAsset item) {
			RenderFileOperationJobInfoCollection col=new RenderFileOperationJobInfoCollection();
			if(!DBObjectBase.IsNullOrEmpty(item)) {
				WebSettingsTemplateLink[] templateLinks=WebProject.Settings.ActiveTemplateLinks;
			
				WebFileAssetDirector fileAssetDirector=new WebFileAssetDirector(item);
				foreach(WebSettingsTemplateLink templateLink in templateLinks) {
					if(templateLink.UseSharedAssetFiles==false || templateLink.IsPrimary==true) {
						RenderFileOperationJobInfo info=new RenderFileOperationJobInfo(WebProject, item.ID, FileOperationOriginalType.FileAsset, item.GetUserReadableName());

						FileInfo outputFilePath=fileAssetDirector.GetFileAssetOutputFilePath(templateLink, this._versioningVersion);
						info.VersioningVersion=this._versioningVersion;
						info.OperationType=RenderFileOperationType.Copy;
						info.AbsolutePath1=item.SourceFilePath.FullName;
						info.AbsolutePath2=outputFilePath.FullName;
						info.ConvertToPdf=item.ConvertToPdf;
						col.Add(info);
					}
				}
			}
			
			return col;
		}

		/// <summary>
		/// Raw variant that applies the same link filter but needs no asset director. Each job is
		/// built from a light clone carrying its own template link, so the job's paths come from
		/// that clone and are not set here.
		/// </summary>
		public RenderFileOperationJobInfoCollection GenerateTodoJobCopyFileAsset(RawFileAsset item) {
			RenderFileOperationJobInfoCollection col=new RenderFileOperationJobInfoCollection();

			WebSettingsTemplateLink[] templateLinks=WebProject.Settings.ActiveTemplateLinks;

			foreach(WebSettingsTemplateLink templateLink in templateLinks) {
				if(templateLink.UseSharedAssetFiles==false || templateLink.IsPrimary==true) {
					RawFileAsset item2=item.CloneLight();
					item2.TemplateLink=templateLink;

					RenderFileOperationJobInfo info=new RenderFileOperationJobInfo(item2);
					info.VersioningVersion=this._versioningVersion;
					info.OriginalType=FileOperationOriginalType.FileAsset;
					info.OperationType=RenderFileOperationType.Copy;
					col.Add(info);
				}
			}

			return col;
		}

		/// <summary>
		/// The target is the link's output base folder, plus the asset's destination folder, plus
		/// the file's path relative to the asset's effective source folder, so the source subfolder
		/// layout is kept. The same shared-files link filter as the asset copies applies.
		/// </summary>
		public RenderFileOperationJobInfoCollection GenerateTodoJobCopyFolderAsset(string sourceFilePath, WebFolderAsset item) {
			RenderFileOperationJobInfoCollection col=new RenderFileOperationJobInfoCollection();

			string effectiveSourceFolder=item.EffectiveSourceFolderAbsolute.FullName;
			string sourceFolder=sourceFilePath;

			string commonFolderPath=PathHelper.GetRelativePath(effectiveSourceFolder, sourceFolder);

			string dest=item.DestinationFolderRelative;
			WebSettingsTemplateLink[] templateLinks=WebProject.Settings.ActiveTemplateLinks;
			foreach(WebSettingsTemplateLink templateLink in templateLinks) {
				if(templateLink.UseSharedAssetFiles==false || templateLink.IsPrimary==true) {
					var basePath=templateLink.OutputBaseFolder.FullName;

					var path=PathHelper.Combine(basePath, dest, commonFolderPath);

					RenderFileOperationJobInfo info=new RenderFileOperationJobInfo(WebProject, item.ID, FileOperationOriginalType.FolderAsset, item.GetUserReadableName());

					info.OperationType=RenderFileOperationType.Copy;
					info.VersioningVersion=this._versioningVersion;
					info.AbsolutePath1=sourceFilePath;
					info.AbsolutePath2=path;
					col.Add(info);
				}
			}

			return col;
		}

		/// <summary>
		/// Image counterpart of the WebFileAsset copy generator. It uses the same link filter and
		/// the null check, but has no PDF flag.
		/// </summary>
		public RenderFileOperationJobInfoCollection GenerateTodoJobCopyImageAsset(WebImageAsset item) {
			RenderFileOperationJobInfoCollection col=new RenderFileOperationJobInfoCollection();
			if(!DBObjectBase.IsNullOrEmpty(item)) {
				WebSettingsTemplateLink[] templateLinks=WebProject.Settings.ActiveTemplateLinks;
			
				WebImageAssetDirector imageAssetDirector=new WebImageAssetDirector(item);
				foreach(WebSettingsTemplateLink templateLink in templateLinks) {
					if(templateLink.UseSharedAssetFiles==false || templateLink.IsPrimary==true) {
						RenderFileOperationJobInfo info=new RenderFileOperationJobInfo(WebProject, item.ID, FileOperationOriginalType.ImageAsset, item.GetUserReadableName());

						FileInfo outputFilePath=imageAssetDirector.GetImageAssetOutputFilePath(templateLink, this._versioningVersion);
						info.VersioningVersion=this._versioningVersion;
						info.OperationType=RenderFileOperationType.Copy;
						info.AbsolutePath1=item.SourceFilePath.FullName;
						info.AbsolutePath2=outputFilePath.FullName;
						col.Add(info);
					}
				}
			}

			return col;
		}

		/// <summary>
		/// Raw image variant. Each job is built from a clone bound to one link, as in the raw file
		/// overload.
		/// </summary>
		public RenderFileOperationJobInfoCollection GenerateTodoJobCopyImageAsset(RawImageAsset item) {
			RenderFileOperationJobInfoCollection col=new RenderFileOperationJobInfoCollection();

			WebSettingsTemplateLink[] templateLinks=WebProject.Settings.ActiveTemplateLinks;

			foreach(WebSettingsTemplateLink templateLink in templateLinks) {
				if(templateLink.UseSharedAssetFiles==false || templateLink.IsPrimary==true) {
					RawImageAsset item2=item.CloneLight();
					item2.TemplateLink=templateLink;
					
					RenderFileOperationJobInfo info=new RenderFileOperationJobInfo(item2);
					info.VersioningVersion=this._versioningVersion;
					info.OriginalType=FileOperationOriginalType.ImageAsset;
					info.OperationType=RenderFileOperationType.Copy;
					col.Add(info);
				}
			}

			return col;
		}

		/// <summary>
		/// Makes exactly one job for the given link. The file's path relative to the template media
		/// root is kept under the output template media folder. Template jobs carry no asset ID, so
		/// OriginalID is 0.
		/// </summary>
		public RenderFileOperationJobInfoCollection GenerateTodoJobCopyTemplateAsset(DirectoryInfo rootFolderPath, FileInfo sourceFilePath, WebSettingsTemplateLink templateLink) {
			RenderFileOperationJobInfoCollection col=new RenderFileOperationJobInfoCollection();

			string relative=PathHelper.GetRelativePath(rootFolderPath.FullName, sourceFilePath.FullName);
			string dest=PathHelper.Combine(templateLink.OutputTemplateMediaFolder.FullName, relative);
			
			RenderFileOperationJobInfo info=new RenderFileOperationJobInfo(this.WebProject, 0, FileOperationOriginalType.Template);

			info.VersioningVersion=this._versioningVersion;
			info.OperationType=RenderFileOperationType.Copy;
			info.AbsolutePath1=sourceFilePath.FullName;
			info.AbsolutePath2=dest;
			col.Add(info);

			return col;
		}

		/// <summary>
		/// Queues deletes of the versioned output files, which go into AbsolutePath1 because
		/// ProcessJob deletes from that path. It uses the same link filter and null check as the
		/// copy generators.
		/// </summary>
		public RenderFileOperationJobInfoCollection GenerateTodoJobDeleteFileAsset(WebFileAsset item) {
			RenderFileOperationJobInfoCollection col=new RenderFileOperationJobInfoCollection();
			if(!DBObjectBase.IsNullOrEmpty(item)) {
				WebSettingsTemplateLink[] templateLinks=WebProject.Settings.ActiveTemplateLinks;
			
				WebFileAssetDirector fileAssetDirector=new WebFileAssetDirector(item);
				foreach(WebSettingsTemplateLink templateLink in templateLinks) {
					if(templateLink.UseSharedAssetFiles==false || templateLink.IsPrimary==true) {
						RenderFileOperationJobInfo info=new RenderFileOperationJobInfo(WebProject, item.ID, FileOperationOriginalType.FileAsset, item.GetUserReadableName());
						FileInfo outputFilePath=fileAssetDirector.GetFileAssetOutputFilePath(templateLink, this._versioningVersion);
						info.VersioningVersion=this._versioningVersion;
						info.OperationType=RenderFileOperationType.Delete;
						info.AbsolutePath1=outputFilePath.FullName;
						col.Add(info);
					}
				}
			}
			return col;
		}

		/// <summary>
		/// Image counterpart of GenerateTodoJobDeleteFileAsset, deleting each link's output image
		/// path.
		/// </summary>
		public RenderFileOperationJobInfoCollection GenerateTodoJobDeleteImageAsset(WebImageAsset item) {
			RenderFileOperationJobInfoCollection col=new RenderFileOperationJobInfoCollection();
			if(!DBObjectBase.IsNullOrEmpty(item)) {
				WebSettingsTemplateLink[] templateLinks=WebProject.Settings.ActiveTemplateLinks;
			
				WebImageAssetDirector imageAssetDirector=new WebImageAssetDirector(item);
				foreach(WebSettingsTemplateLink templateLink in templateLinks) {
					if(templateLink.UseSharedAssetFiles==false || templateLink.IsPrimary==true) {
						RenderFileOperationJobInfo info=new RenderFileOperationJobInfo(WebProject, item.ID, FileOperationOriginalType.ImageAsset, item.GetUserReadableName());
						FileInfo outputFilePath=imageAssetDirector.GetImageAssetOutputFilePath(templateLink, this._versioningVersion);

						info.VersioningVersion=this._versioningVersion;
						info.OperationType=RenderFileOperationType.Delete;
						info.AbsolutePath1=outputFilePath.FullName;
						col.Add(info);
					}
				}
			}

			return col;
		}

		/// <summary>
		/// Only the file name of sourcePath is kept, so the delete targets the top level of the
		/// output template media folder.
		/// </summary>
		public RenderFileOperationJobInfoCollection GenerateTodoJobDeleteTemplateAsset(string sourcePath, WebSettingsTemplateLink templateLink) {
			RenderFileOperationJobInfoCollection col=new RenderFileOperationJobInfoCollection();

			string templateName=PathHelper.SplitPath(sourcePath).NameWithExtension;
			string dest=PathHelper.Combine(templateLink.OutputTemplateMediaFolder.FullName, templateName);

			RenderFileOperationJobInfo info=new RenderFileOperationJobInfo(this.WebProject, 0, FileOperationOriginalType.Template);

			info.VersioningVersion=this._versioningVersion;
			info.OperationType=RenderFileOperationType.Delete;
			info.AbsolutePath1=dest;
			// Template jobs have no asset ID, so one is derived from a hash of the normalised
			// relative path. Paths that differ only in casing or outer whitespace get the same ID.
			info.OriginalID=info.RelativePath1.ToLowerInvariant().Trim().GetHashCode();

			col.Add(info);

			return col;
		}

		/// <summary>
		/// Unlike the asset generators, this one covers every active link, with no shared-files
		/// filter. The output path is resolved for the current version, while the job is stamped
		/// with this manager's version.
		/// </summary>
		public RenderFileOperationJobInfoCollection GenerateTodoJobDeletePage(WebPage item) {
			RenderFileOperationJobInfoCollection result=new RenderFileOperationJobInfoCollection();

			if(!DBObjectBase.IsNullOrEmpty(item)) {
				WebSettingsTemplateLink[] templateLinks=WebProject.Settings.ActiveTemplateLinks;

				foreach(WebSettingsTemplateLink templateLink in templateLinks) {
					string fullFilePath=WebProject.PageManager.GetAbsolutePageOutputFilePath(item, templateLink.TemplateProject, VersioningVersion.CurrentVersion).FullName;

					RenderFileOperationJobInfo info=new RenderFileOperationJobInfo(WebProject, item.ID, FileOperationOriginalType.Page, item.GetUserReadableName());

					info.ProjectFolderID=item.ProjectFolderID;
					info.VersioningVersion=this._versioningVersion;
					info.OperationType=RenderFileOperationType.Delete;
					info.AbsolutePath1=fullFilePath;
					result.Add(info);

					// Frame files sit next to the page and end in ".frame" plus the page
					// extension. For a page "C:\out\index.html", the search is "*.frame.html" in
					// "C:\out".
					string pattern="*.frame"+Path.GetExtension(fullFilePath);
					string dir=PathHelper.SplitPath(fullFilePath).DriveOrShareAndDirectory; 

					if(Directory.Exists(dir)) {
						string[] frameFilePaths=Directory.GetFiles(dir, pattern);
						foreach(string frameFilePath in frameFilePaths) {
							// Each clone keeps the page job's ID, type, name and project folder
							// and only swaps in the frame path. If a clone cannot be cast back, it
							// is dropped.
							RenderFileOperationJobInfo info2=info.Clone() as RenderFileOperationJobInfo;
							if(info2!=null) {
								info2.OperationType=RenderFileOperationType.Delete;
								info2.AbsolutePath1=frameFilePath;
								result.Add(info2);
							}
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Expands every raw file asset of the current version into per-link copy jobs. A null
		/// asset list gives an empty result.
		/// </summary>
		public RenderFileOperationJobInfoCollection GenerateTodoJobCopyAllFileAssets() {
			RenderFileOperationJobInfoCollection col=new RenderFileOperationJobInfoCollection();

			RawFileAssetCollection fileAssets=WebProject.AssetManager.GetAllRawFileAssets(VersioningVersion.CurrentVersion);
			if(fileAssets!=null) {
				foreach(RawFileAsset item in fileAssets) {
					col.AddRange(this.GenerateTodoJobCopyFileAsset(item));
				}
			}

			return col;
		}

		/// <summary>
		/// Image counterpart of GenerateTodoJobCopyAllFileAssets, built on the raw image assets of
		/// the current version.
		/// </summary>
		public RenderFileOperationJobInfoCollection GenerateTodoJobCopyAllImageAssets() {
			RenderFileOperationJobInfoCollection col=new RenderFileOperationJobInfoCollection();

			RawImageAssetCollection imageAssets=WebProject.AssetManager.GetAllRawImageAssets(VersioningVersion.CurrentVersion);
			
			if(imageAssets!=null) {
				foreach(RawImageAsset item in imageAssets) {
					col.AddRange(this.GenerateTodoJobCopyImageAsset(item));
				}
			}

			return col;
		}

		/// <summary>
		/// The progress index runs across all files of all folder assets, not per asset.
		/// </summary>
		public RenderFileOperationJobInfoCollection GenerateTodoJobCopyAllFolderAssets() {
			RenderFileOperationJobInfoCollection col=new RenderFileOperationJobInfoCollection();

			WebFolderAssetCollection folderAssets=WebProject.AssetManager.GetAllFolderAssets();
			if(folderAssets!=null) {
				if(this.RenderGui!=null) {
					this.RenderGui.Log(string.Format(Resources.Str_RenderFileOperationManager_CopyingAllFolders, folderAssets.Count));
				}

				int index=0;
				foreach(WebFolderAsset item in folderAssets) {
					string[] filePaths=WebProject.AssetManager.GetAllDynamicFolderPaths(item);
					if(filePaths!=null) {
						foreach(string filePath in filePaths) {
							index++;
							if(this.RenderGui!=null) {
								this.RenderGui.SetCompleteProgressText(string.Format(Resources.Str_RenderFileOperationManager_ProcessingFolder, index, Path.GetFileName(filePath)));
							}

							col.AddRange(this.GenerateTodoJobCopyFolderAsset(filePath, item));
						}
					}
				}
			}

			return col;
		}

		/// <summary>
		/// Walks each active link's template media folder through the recursive helper, with the
		/// folder acting as both root and starting folder.
		/// </summary>
		public RenderFileOperationJobInfoCollection GenerateTodoJobCopyAllTemplateAssets() {
			RenderFileOperationJobInfoCollection col=new RenderFileOperationJobInfoCollection();

			if(this.RenderGui!=null) {
				this.RenderGui.Log(Resources.Str_RenderFileOperationManager_CopyingAllTemplateFiles);
			}

			WebSettingsTemplateLink[] templateLinks=WebProject.Settings.ActiveTemplateLinks;
			if(templateLinks!=null) {
				foreach(WebSettingsTemplateLink templateLink in templateLinks) {
					DirectoryInfo templateFolder=templateLink.TemplateProject.Settings.MediaFolder;

					this.doGenerateTodoJobCopyAllTemplateAssets(col, templateLink, templateFolder, templateFolder, 0);
				}
			}

			return col;
		}

		/// <summary>
		/// Appends to the caller's list rather than returning one. Files are handled before
		/// subfolders, and system or hidden folders are not entered. rootFolderPath stays fixed
		/// during the recursion so that every job keeps its path relative to the top folder.
		/// </summary>
		private void doGenerateTodoJobCopyAllTemplateAssets(List<RenderFileOperationJobInfo> result, WebSettingsTemplateLink templateLink, DirectoryInfo rootFolderPath, DirectoryInfo folder, int index) {
			FileInfo[] files=folder.GetFiles();
			foreach(FileInfo file in files) {
				if(ProducerFileHelper.IsSystemOrHiddenFile(file, this.WebProject.AdditionalFileSubStringsToTreatAsSystemOrHidden)==false) {
					index++;
					if(this.RenderGui!=null) {
						this.RenderGui.SetCompleteProgressText(string.Format(Resources.Str_RenderFileOperationManager_ProcessingTemplateFile, index, file.Name));
					}

					result.AddRange(this.GenerateTodoJobCopyTemplateAsset(rootFolderPath, file, templateLink));
				}
			}

			DirectoryInfo[] subFolders=folder.GetDirectories();
			foreach(DirectoryInfo subFolder in subFolders) {
				if(ProducerFileHelper.IsSystemOrHiddenFolder(subFolder, this.WebProject.AdditionalFolderSubStringsToTreatAsSystemOrHidden)==false) {
					this.doGenerateTodoJobCopyAllTemplateAssets(result, templateLink, rootFolderPath, subFolder, index);
				}
			}
		}

		/// <summary>
		/// Gathers copy jobs for all four peripheral kinds in a fixed order: file assets, image
		/// assets, folder assets, then templates.
		/// </summary>
		public RenderFileOperationJobInfoCollection GenerateTodoJobCopyAllPeripheralFiles() {
			RenderFileOperationJobInfoCollection col=new RenderFileOperationJobInfoCollection();

			col.AddRange(this.GenerateTodoJobCopyAllFileAssets());
			col.AddRange(this.GenerateTodoJobCopyAllImageAssets());
			col.AddRange(this.GenerateTodoJobCopyAllFolderAssets());
			col.AddRange(this.GenerateTodoJobCopyAllTemplateAssets());

			return col;
		}

		/// <summary>
		/// Only the four asset and template kinds are recognised; any other type in the list adds
		/// nothing. The output order is fixed, whatever order the types are passed in, and an empty
		/// list gives an empty collection.
		/// </summary>
		public RenderFileOperationJobInfoCollection GenerateTodoJobCopyAll(params FileOperationOriginalType[] originalTypes) {
			RenderFileOperationJobInfoCollection col=new RenderFileOperationJobInfoCollection();
			if(originalTypes.Length>0) {
				List<FileOperationOriginalType> types=new List<FileOperationOriginalType>(originalTypes);
				if(types.Contains(FileOperationOriginalType.FileAsset)) {
					col.AddRange(this.GenerateTodoJobCopyAllFileAssets());
				}
				if(types.Contains(FileOperationOriginalType.ImageAsset)) {
					col.AddRange(this.GenerateTodoJobCopyAllImageAssets());
				}
				if(types.Contains(FileOperationOriginalType.FolderAsset)) {
					col.AddRange(this.GenerateTodoJobCopyAllFolderAssets());
				}
				if(types.Contains(FileOperationOriginalType.Template)) {
					col.AddRange(this.GenerateTodoJobCopyAllTemplateAssets());
				}
			}

			return col;
		}

		/// <summary>
		/// Just the file and image asset half of GenerateTodoJobCopyAllPeripheralFiles.
		/// </summary>
		public RenderFileOperationJobInfoCollection GenerateTodoJobCopyAllImageAssetsAndFileAssets() {
			RenderFileOperationJobInfoCollection col=new RenderFileOperationJobInfoCollection();

			col.AddRange(this.GenerateTodoJobCopyAllFileAssets());
			col.AddRange(this.GenerateTodoJobCopyAllImageAssets());

			return col;
		}

		/// <summary>
		/// Just the folder and template half of GenerateTodoJobCopyAllPeripheralFiles.
		/// </summary>
		public RenderFileOperationJobInfoCollection GenerateTodoJobCopyAllNonImageAssetsAndNonFileAssets() {
			RenderFileOperationJobInfoCollection col=new RenderFileOperationJobInfoCollection();

			col.AddRange(this.GenerateTodoJobCopyAllFolderAssets());
			col.AddRange(this.GenerateTodoJobCopyAllTemplateAssets());

			return col;
		}

		/// <summary>
		/// Each Add method stores the matching Generate result in the job table. None of them
		/// checks for an identical job already queued.
		/// </summary>
		public void AddTodoJobCopyFileAsset(WebFileAsset item) {
			addTodoJobs(this.GenerateTodoJobCopyFileAsset(item));
		}

		public void AddTodoJobCopyFolderAsset(string sourceFilePath, WebFolderAsset item) {
			addTodoJobs(this.GenerateTodoJobCopyFolderAsset(sourceFilePath, item));
		}

		public void AddTodoJobCopyImageAsset(WebImageAsset item) {
			addTodoJobs(this.GenerateTodoJobCopyImageAsset(item));
		}

		public void AddTodoJobCopyTemplateAsset(DirectoryInfo rootFolderPath, FileInfo sourceFilePath, WebSettingsTemplateLink templateLink) {
			addTodoJobs(this.GenerateTodoJobCopyTemplateAsset(rootFolderPath, sourceFilePath, templateLink));
		}

		public void AddTodoJobDeleteFileAsset(WebFileAsset item) {
			addTodoJobs(this.GenerateTodoJobDeleteFileAsset(item));
		}

		public void AddTodoJobDeleteImageAsset(WebImageAsset item) {
			addTodoJobs(this.GenerateTodoJobDeleteImageAsset(item));
		}

		public void AddTodoJobDeleteTemplateAsset(string sourcePath, WebSettingsTemplateLink templateLink) {
			addTodoJobs(this.GenerateTodoJobDeleteTemplateAsset(sourcePath, templateLink));
		}

		public void AddTodoJobDeletePage(WebPage item) {
			addTodoJobs(this.GenerateTodoJobDeletePage(item));
		}

		public void AddTodoJobCopyAllFileAssets() {
			addTodoJobs(this.GenerateTodoJobCopyAllFileAssets());
		}

		public void AddTodoJobCopyAllImageAssets() {
			addTodoJobs(this.GenerateTodoJobCopyAllImageAssets());
		}

		public void AddTodoJobCopyAllFolderAssets() {
			addTodoJobs(this.GenerateTodoJobCopyAllFolderAssets());
		}

		public void AddTodoJobCopyAllTemplateAssets() {
			addTodoJobs(this.GenerateTodoJobCopyAllTemplateAssets());
		}

		public void AddTodoJobCopyAllPeripheralFiles() {
			addTodoJobs(this.GenerateTodoJobCopyAllPeripheralFiles());
		}

		/// <summary>
		/// Reports whether an image copy job for this asset is still queued in either version
		/// slice.
		/// </summary>
		public bool IsDirty(WebImageAsset imageAsset) {
			return this.isJobDirty(RenderFileOperationType.Copy, imageAsset.ID, FileOperationOriginalType.ImageAsset);
		}

		public bool IsDirty(WebFileAsset fileAsset) {
			return this.isJobDirty(RenderFileOperationType.Copy, fileAsset.ID, FileOperationOriginalType.FileAsset);
		}

		/// <summary>
		/// A count above zero means at least one matching job is waiting.
		/// </summary>
		private bool isJobDirty(RenderFileOperationType operationType, int originalID, FileOperationOriginalType originalType) {
			string query=string.Format(@"SELECT COUNT(*)
					FROM [RenderFileOperationJob]
					WHERE [Type]={0}
					AND [OriginalID]={1}
					AND [OriginalType]={2}
					AND ([VersioningVersion]={3} OR [VersioningVersion]={4})", (int)operationType, originalID, (int)originalType, (int)VersioningVersion.NonVersioned, (int)this._versioningVersion);

			int value=ConvertHelper.ToInt32(WebProject.DataQuerier.ExecuteValue(query,
				new DataCacheInformation("RenderFileOperationJob")));
			
			return value>0;
		}
		#endregion
		#region Helper Properties
		/// <summary>
		/// Sets an implementation, where calls to copy and delete files are forwarded.
		/// </summary>
		public IRenderFileOperationImplementation Implementation { 
			// Set-only. ProcessJob uses it for every copy and delete except PDF generation.
			set {
				this._implementation=value;
			}
		}

		/// <summary>
		/// Sets a notifyer that gets called when copying or deleting files.
		/// </summary>
		public IRenderFileOperationManagerNotifySink NotifySink { 
			// Set-only, and null is allowed. It also decides overwrite for plain copies and
			// supplies the log target for warnings.
			set {
				this._notifySink=value;
			}
		}
		#endregion
		#region Helper Methods
		/// <summary>
		/// Removes every queued job except deletes from both version slices, so pending deletes
		/// survive a cache clear.
		/// </summary>
		public void ClearCache() {
			WebProject.DataQuerier.ExecuteNonQuery(string.Format(@"DELETE FROM [RenderFileOperationJob] 
				WHERE [Type]<>@Type
				AND ([VersioningVersion]={0} OR [VersioningVersion]={1})", (int)VersioningVersion.NonVersioned, (int)this._versioningVersion), 
				WebProject.DataQuerier.CreateParameterCollection(WebProject.DataQuerier.CreateParameter("@Type", (int)RenderFileOperationType.Delete)),
				new DataCacheInformation("RenderFileOperationJob"));
		}

		/// <summary>
		/// Empties the whole table, whatever the type or version.
		/// </summary>
		public void ClearCacheAll() {
			WebProject.DataQuerier.ExecuteNonQuery(@"DELETE 
				FROM [RenderFileOperationJob]",
				new DataCacheInformation("RenderFileOperationJob"));
		}

		/// <summary>
		/// The first parameter guarantees at least one type, so an OriginalType filter is always
		/// added. Deletes are kept here as well.
		/// </summary>
		public void ClearCache(FileOperationOriginalType originalType, params FileOperationOriginalType[] originalTypes) {
			string modifiers=string.Empty;
			List<FileOperationOriginalType> types=new List<FileOperationOriginalType> {originalType};
			types.AddRange(originalTypes);

			if(types.Count>0) {
				foreach(FileOperationOriginalType type in types) {
					if(!string.IsNullOrEmpty(modifiers)) {
						modifiers+=" OR ";
					}
					modifiers+=string.Format("[OriginalType]={0}", (int)type);
				}
				modifiers=string.Format(" AND ( {0} ) ", modifiers);
			}

			WebProject.DataQuerier.ExecuteNonQuery(string.Format(@"DELETE FROM [RenderFileOperationJob] 
				WHERE [Type]<>{0} 
				AND ([VersioningVersion]={1} OR [VersioningVersion]={2})
				{3}", (int)RenderFileOperationType.Delete, (int)VersioningVersion.NonVersioned, (int)this._versioningVersion, modifiers),
				new DataCacheInformation("RenderFileOperationJob"));
		}
		#region Helper
		/// <summary>
		/// Writes each job through its own Store call. A null sequence is ignored.
		/// </summary>
		private static void addTodoJobs(IEnumerable<RenderFileOperationJobInfo> infos) {
			if(infos!=null) {
				foreach(RenderFileOperationJobInfo info in infos) {
					info.Store();
				}
			}
		}

		/// <summary>
		/// Walks the folder depth first: direct files before subfolders. Each changed file is
		/// queued, then marked. The progress index restarts at one in every folder.
		/// </summary>
		private void doCheckForWebAssetFileChanges(WebFileChangeManager changeManager, string folderPath) {
			string[] filePaths=Directory.GetFiles(folderPath);
			
			int index=0;
			foreach(string filePath in filePaths) {
				index++;
				if(this.RenderGui!=null) {
					this.RenderGui.SetCompleteProgressText(string.Format(Resources.Str_RenderFileOperationManager_ProcessingFile, index, Path.GetFileName(filePath)));
				}

				if(changeManager.HasFileChanged(new FileInfo(filePath))) {
					WebFileAsset asset=WebProject.AssetManager.GetFileAssetByPath(filePath, VersioningVersion.CurrentVersion);
                    this.AddTodoJobCopyFileAsset(asset);
					changeManager.MarkFileAsChanged(new FileInfo(filePath));
				}
			}

			string[] folderPaths=Directory.GetDirectories(folderPath);
			foreach(string folderPath2 in folderPaths) {
				this.doCheckForWebAssetFileChanges(changeManager, folderPath2);
			}
		}
		#endregion
		#endregion
		#region Properties
		/// <summary>
		/// Counts all queued jobs of both version slices, whatever their type.
		/// </summary>
		public int TotalJobCount { 
			get { 
				int result=Convert.ToInt32(WebProject.DataQuerier.ExecuteValue(string.Format(@"SELECT COUNT(*)
							FROM [RenderFileOperationJob]
							WHERE ([VersioningVersion]={0} OR [VersioningVersion]={1})", (int)VersioningVersion.NonVersioned, (int)this._versioningVersion),
					new DataCacheInformation("RenderFileOperationJob")));

				return result;
			}
		}

		/// <summary>
		/// Creates the publish manager on first access with this manager's project and version.
		/// ProcessJob uses it to queue a follow-up publish job for every copy or delete it handles.
		/// </summary>
		internal PublishFileOperationManager PublishManager { 
			get {
				if(this._publishManager==null) {
					this._publishManager=new PublishFileOperationManager(this.WebProject, this._versioningVersion);
				}
				return this._publishManager;
			} 
		}
		#endregion
	}
}
