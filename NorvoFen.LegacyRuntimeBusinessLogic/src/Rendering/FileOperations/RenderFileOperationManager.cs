/*
 * Manages a queue of render file-operation jobs kept in the RenderFileOperationJob table. The
 * GenerateTodoJob* methods build copy or delete jobs for file, image, folder and template assets
 * and for pages, one per template link and output flavor, and AddTodoJobs stores them.
 * GetAllDirtyJobs reads stored jobs back, filtered by operation type, the manager's output flavors
 * and original types. ProcessJob carries out one job through the Implementation and reports to the
 * optional NotifySink. Jobs whose store flavor has the OutputFlavor.OutputFlavor bit set are also
 * passed to a PublishFileOperationManager, which is created on demand and disposed only when this
 * class created it.
 */
using System;
using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Caching;
using System.IO;
using System.Text;
using System.Collections;
using System.Data;

using NorvoFen.LegacyRuntimeBase;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBase.Model;


using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Publishing;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Folders;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.FileOperations;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Forms;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBase.Logging;
using NorvoFen.LegacyRuntimeBusinessLogic;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PublishingSettings;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.FileChange;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.FileOperations
{
	#region RenderFileOperationManager
	/// <summary>
	/// Jobs are generated and queried for each output flavor in the StoreInformation given at
	/// construction. Implementation must be set before ProcessJob reaches a copy or delete that
	/// needs it. NotifySink may stay null, because every use of it is null-checked.
	/// </summary>
	public class RenderFileOperationManager : WebManagerBase, IDisposable {
		public RenderFileOperationManager(WebProject webProject, StoreInformation storeInformation)
			: base(webProject) {
			// Keeps the instance returned by Clone(). Every job generated later gets its own
			// StoreInformation through _storeInformation.Clone(outputFlavor).
			_storeInformation = storeInformation.Clone();
		}

		readonly StoreInformation _storeInformation;

		#region Implementation
		/// <summary>
		/// Performs the actual file copy and delete for ProcessJob. When it is null, ProcessJob
		/// throws NullReferenceException as soon as a copy or delete has to run.
		/// </summary>
		IRenderFileOperationImplementation _implementation;
		public IRenderFileOperationImplementation Implementation { set { _implementation = value; } }
		#endregion Implementation

		#region NotifySink
		/// <summary>
		/// Optional receiver of progress callbacks, the copy decision (QueryWantCopyFile) and the
		/// warning log target. Without it, ProcessJob passes wantCopy as false and logs no
		/// warnings.
		/// </summary>
		IRenderFileOperationManagerNotifySink _notifySink;
		public IRenderFileOperationManagerNotifySink NotifySink { set { _notifySink = value; } }
		#endregion NotifySink

		#region AdvancedManager
		PublishFileOperationManager _publishManager;
		/// <summary>
		/// True only when PublishManager created the instance itself. doDispose checks it, so a
		/// manager passed to the second constructor is left for its caller to dispose.
		/// </summary>
		bool _ownsPublishManager;

		public RenderFileOperationManager(WebProject webProject, PublishFileOperationManager publishFileOperationManager,
			StoreInformation storeInformation)
			: base(webProject) {
			_storeInformation = storeInformation.Clone();
			// An injected manager leaves _ownsPublishManager false, so this class never disposes
			// it.
			_publishManager = publishFileOperationManager;
		}

		/// <summary>
		/// Creates a PublishFileOperationManager on first access, with the same project and store
		/// information. One is therefore built only when a processed job actually needs publishing.
		/// </summary>
		PublishFileOperationManager PublishManager {
			get {
				if (_publishManager == null) {
					_publishManager = new PublishFileOperationManager(WebProject, _storeInformation);
					_ownsPublishManager = true;
				}
				return _publishManager;
			}
		}
		#endregion AdvancedManager

		#region Dispose
		void IDisposable.Dispose() {
			doDispose();
			GC.SuppressFinalize(this);
		}

		~RenderFileOperationManager() {
			doDispose();
		}

		/// <summary>
		/// Shared by Dispose and the finalizer. It releases only a self-created publish manager and
		/// then clears the field, so a second call does nothing.
		/// </summary>
		void doDispose() {
			if (_ownsPublishManager && _publishManager != null) {
				((IDisposable)_publishManager).Dispose();
				_publishManager = null;
			}
		}
		#endregion Dispose

		#region GetAllDirtyJobs
		/// <summary>
		/// Returns every stored job, ordered by ID, with no filter on type, flavor or original
		/// type. A null table yields an empty collection.
		/// </summary>
		public IEnumerable<RenderFileOperationJobInfo> GetAllDirtyJobsForGui() {
			DataTable rootDataTable = WebProject.DataQuerier.ExecuteTable(
					@"SELECT * 
					FROM [RenderFileOperationJob]
					ORDER BY [ID]", new DataCacheInformation("RenderFileOperationJob")
				);
			RenderFileOperationJobInfoCollection items = new RenderFileOperationJobInfoCollection();
			if (rootDataTable != null) {
				foreach (DataRow dr in rootDataTable.Rows) {
					RenderFileOperationJobInfo item = new RenderFileOperationJobInfo(WebProject);
					item.Load(dr);
					items.Add(item);
				}
			}
			return items;
		}

		/// <summary>
		/// Builds the WHERE clause from three parts: the operation type, the flavor filter from
		/// getOutputFlavorFilterSql, and an optional OR-group of original types. For example,
		/// FileAsset and ImageAsset give " AND ( [OriginalType]=x OR [OriginalType]=y ) " with
		/// their integer enum values. No original types leave the third part empty, so all original
		/// types match.
		/// </summary>
		public RenderFileOperationJobInfoCollection GetAllDirtyJobs(RenderFileOperationType operationType, params FileOperationOriginalType[] originalTypes) {
			string condition_originalType = string.Empty;
			if (originalTypes.Length > 0) {
				foreach (FileOperationOriginalType originalType in originalTypes) {
					// The OR separator is added before every term except the first.
					if (!string.IsNullOrEmpty(condition_originalType))
						condition_originalType += " OR ";
					condition_originalType += string.Format("[OriginalType]={0}", (int)originalType);
				}
				condition_originalType = string.Format(" AND ( {0} ) ", condition_originalType);
			}
			string sql1 = string.Format(
				@"SELECT * 
					FROM [RenderFileOperationJob]
					WHERE [Type]={0}
					AND ({1})
					{2}
					ORDER BY [ID]", (int)operationType, getOutputFlavorFilterSql(), condition_originalType
				);
			// Enum values are formatted into the SQL text as integers, and the table name is
			// passed as the query's cache information.
			DataTable rootDataTable = WebProject.DataQuerier.ExecuteTable(sql1, new DataCacheInformation("RenderFileOperationJob"));
			RenderFileOperationJobInfoCollection items = new RenderFileOperationJobInfoCollection();
			// A null table yields an empty collection rather than null.
			if (rootDataTable != null) {
				foreach (DataRow dr in rootDataTable.Rows) {
					RenderFileOperationJobInfo item = new RenderFileOperationJobInfo(WebProject);
					item.Load(dr);
					items.Add(item);
				}
			}
			return items;
		}

		/// <summary>
		/// With OutputFlavor.NoneFlavor no flavor filter applies; otherwise a job matches any one of the
		/// configured flavors, e.g. two flavors give " ([OutputFlavor]=a OR [OutputFlavor]=b) ".
		/// </summary>
		string getOutputFlavorFilterSql() {
			if (_storeInformation.OutputFlavor == OutputFlavor.NoneFlavor) {
				return " (1=1) ";
			}
			else {
				StringBuilder sb = new StringBuilder();
				sb.Append(" (");
				int i = 0;
				foreach (OutputFlavor outputFlavor in _storeInformation.OutputFlavorArray) {
					if (i > 0)
						sb.Append(" OR ");
					sb.AppendFormat("[OutputFlavor]={0}", (int)outputFlavor);
					i++;
				}
				sb.Append(") ");
				return sb.ToString();
			}
		}
		#endregion GetAllDirtyJobs

		#region ProcessJobs
		/// <summary>
		/// Runs one job. A copy needs the source at AbsolutePath1 to exist; otherwise only a
		/// warning naming the file is logged and nothing is queued for publishing. A delete runs
		/// whether or not the file exists. Any other operation type throws.
		/// </summary>
		public void ProcessJob(RenderFileOperationJobInfo job) {
			string absolutePath1 = job.AbsolutePath1;
			if (job.OperationType == RenderFileOperationType.Copy) {
				ZlpFileInfo sourceFileInfo = new ZlpFileInfo(absolutePath1);
				if (sourceFileInfo.Exists) {
					if (_notifySink != null)
						_notifySink.OnProcessCopy(job);
					string absolutePath2 = job.AbsolutePath2;
					ZlpFileInfo targetFileInfo = new ZlpFileInfo(absolutePath2);
					// Paths are compared lower-cased and trimmed. A source and target that differ
					// only in case or surrounding spaces therefore count as the same file, and no
					// copy is attempted.
					string left = absolutePath1.ToLowerInvariant().Trim();
					string right = absolutePath2.ToLowerInvariant().Trim();
					bool reallyDidCopy = false;
					if (left != right) {
						// A job already marked DidCopy is not copied again. reallyDidCopy stays
						// false, and neither OnSkippedUnchangedCopyFile nor OnProcessedCopy is
						// raised.
						if (!job.DidCopy) {
							if (_implementation == null)
								throw new NullReferenceException(string.Format("Render file operation implementation in NULL."));
							// Without a notify sink, wantCopy stays false. The implementation's
							// return value alone then decides whether a copy is reported as done.
							bool wantCopy = false;
							if (_notifySink != null)
								wantCopy = _notifySink.QueryWantCopyFile(job);
							reallyDidCopy = _implementation.DoCopyFile(sourceFileInfo, targetFileInfo, wantCopy);
							// A false return from DoCopyFile is reported through
							// OnSkippedUnchangedCopyFile instead of OnProcessedCopy.
							if (!reallyDidCopy)
								if (_notifySink != null)
									_notifySink.OnSkippedUnchangedCopyFile(job);
						}
					}
					if (reallyDidCopy) {
						if (_notifySink != null)
							_notifySink.OnProcessedCopy(job);
					}
					// Publishing depends on the job's own StoreInformation, not the manager's. It
					// happens even when no copy ran this time, for example with identical paths or
					// a job already marked DidCopy.
					if ((job.StoreInformation.OutputFlavor & OutputFlavor.OutputFlavor) != 0) {
						PublishFileOperationJobInfo publishJob = new PublishFileOperationJobInfo(job);
						PublishManager.AddTodoJobCopy(targetFileInfo, publishJob);
					}
				}
				else {
					// A missing source produces a warning only when the sink exposes a log target.
					// The job itself raises no exception.
					ILogTargetSimple logTarget = _notifySink != null ? _notifySink.LogTarget : null;
					if (logTarget != null) {
						logTarget.LogWarning(string.Format(Resources.SR_RenderFileOperationManager_ProcessJob_SkippingNonexistingFile, ZlpPathHelper.GetFileNameFromFilePath(absolutePath1)));
					}
				}
			}
			else if (job.OperationType == RenderFileOperationType.Delete) {
				// OnProcessDelete and OnProcessedDelete are both raised even when the file is
				// already gone.
				if (_notifySink != null)
					_notifySink.OnProcessDelete(job);
				if (ZlpIOHelper.FileExists(absolutePath1)) {
					// The implementation is required only when there is a file to delete.
					if (_implementation == null)
						throw new NullReferenceException(string.Format("Render file operation implementation in NULL."));
					_implementation.DoDeleteFile(new ZlpFileInfo(absolutePath1));
				}
				if (_notifySink != null)
					_notifySink.OnProcessedDelete(job);

				// The delete is passed to publishing with the same path, after the local delete
				// and its notifications.
				if ((job.StoreInformation.OutputFlavor & OutputFlavor.OutputFlavor) != 0) {
					PublishFileOperationJobInfo publishJob = new PublishFileOperationJobInfo(job);
					PublishManager.AddTodoJobDelete(new ZlpFileInfo(absolutePath1), publishJob);
				}
			}
			else {
				// Unknown types throw before any notification, so nothing is reported for them.
				throw new Exception(string.Format("Unknown job operation type '{0}'.", job.OperationType));
			}
		}
		#endregion ProcessJobs

		#region DetectAndMarkModifiedTemplateAssets
		/// <summary>
		/// Scans each template link's media folder recursively and queues copy jobs for files that
		/// have changed. A file qualifies when the file-change manager reports it as changed or its
		/// output copy is older than the source. Jobs are stored at once through
		/// AddTodoJobCopyTemplateAsset. Files treated as system or hidden are skipped and are not
		/// counted in the progress index.
		/// </summary>
		public void DetectAndMarkModifiedTemplateAssets() {
			WebFileChangeManager fileChangeManager = new WebFileChangeManager(WebProject);
			WebSettingsTemplateLink[] templateLinks = WebProject.SettingsTemplateLink.TemplateLinks;
			foreach (WebSettingsTemplateLink templateLink in templateLinks) {
				ZlpDirectoryInfo rootFolderPath = templateLink.GetTemplateProject().Settings.MediaFolder;
				// A template link whose media folder does not exist contributes no jobs.
				if (rootFolderPath.Exists) {
					ZlpFileInfo[] foundFiles = rootFolderPath.GetFiles("*.*", SearchOption.AllDirectories);
					int index = 0;
					foreach (ZlpFileInfo file in foundFiles) {
						if (!ProducerFileHelper.IsSystemOrHiddenFile(file, WebProject.AdditionalFileSubStringsToTreatAsSystemOrHidden)) {
							index++;
							if (RenderGui != null) {
								RenderGui.SetCompleteProgressText(string.Format(Resources.Str_RenderFileOperationManager_ProcessingTemplateFile, index, file.Name));
							}
							// The comparison target is the output media folder combined with the
							// bare file name. GenerateTodoJobCopyTemplateAsset instead writes to
							// the path relative to the media root, so for files in subfolders the
							// two paths differ.
							ZlpFileInfo targetFile = new ZlpFileInfo(ZlpPathHelper.Combine(templateLink.GetOutputTemplateMediaFolder(_storeInformation).FullName, file.Name));
							// Either condition queues jobs for every output flavor, and the file
							// is then marked through MarkFileAsChanged.
							if (fileChangeManager.HasFileChanged(file) || (targetFile.LastWriteTime < file.LastWriteTime)) {
								AddTodoJobCopyTemplateAsset(rootFolderPath, file, templateLink);
								fileChangeManager.MarkFileAsChanged(file);
							}
						}
					}
				}
			}
		}
		#endregion DetectAndMarkModifiedTemplateAssets

		#region GenerateTodoJobCopyAsset
		/// <summary>
		/// Dispatches on the runtime asset type: file and image assets get copy jobs, and form
		/// assets get an empty collection. Any other type, including null, throws. Nothing is
		/// stored here.
		/// </summary>
		public IEnumerable<RenderFileOperationJobInfo> GenerateTodoJobCopyAsset(WebAsset item) {
			if (item is WebFileAsset) {
				return GenerateTodoJobCopyFileAsset(item as WebFileAsset);
			}
			else if (item is WebImageAsset) {
				return GenerateTodoJobCopyImageAsset(item as WebImageAsset);
			}
			else if (item is WebFormAsset) {
				// Do nothing
				return new RenderFileOperationJobInfoCollection();
			}
			else {
				throw new Exception(string.Format("Unknown/unexpected asset '{0}'.", item));
			}
		}



		/// <summary>
		/// Gives one copy job per qualifying template link and output flavor, from the asset's
		/// SourceFilePath to the path the controller computes for that link and flavor. Links that
		/// use shared asset files qualify only when primary. For example, one plain link, one
		/// shared primary and one shared non-primary link with two flavors give four jobs. A null
		/// or empty asset gives an empty collection.
		/// </summary>
		ICollection<RenderFileOperationJobInfo> GenerateTodoJobCopyFileAsset(WebFileAsset item) {
			RenderFileOperationJobInfoCollection result = new RenderFileOperationJobInfoCollection();
			if (!EmptyHelper.IsNullOrEmpty(item)) {
				WebSettingsTemplateLink[] templateLinks = WebProject.SettingsTemplateLink.TemplateLinks;
				WebFileAssetController controller = new WebFileAssetController(item);
				foreach (WebSettingsTemplateLink templateLink in templateLinks) {
					if (!templateLink.UseSharedAssetFiles || templateLink.IsPrimary) {
						foreach (OutputFlavor outputFlavor in _storeInformation.OutputFlavorArray) {
							RenderFileOperationJobInfo todo = new RenderFileOperationJobInfo(WebProject, item.ID, FileOperationOriginalType.FileAsset, item.GetUserReadableName());
							ZlpFileInfo targetFile = controller.GetFileAssetOutputFilePath(templateLink, _storeInformation.Clone(outputFlavor));
							todo.StoreInformation = _storeInformation.Clone(outputFlavor);
							todo.OperationType = RenderFileOperationType.Copy;
							todo.AbsolutePath1 = item.SourceFilePath.FullName;
							todo.AbsolutePath2 = targetFile.FullName;
							result.Add(todo);
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Uses the same link and flavor selection as the WebFileAsset overload, but builds each
		/// job from a light clone of the raw asset carrying that link and flavor. Source and target
		/// paths are not assigned in this method.
		/// </summary>
		IEnumerable<RenderFileOperationJobInfo> GenerateTodoJobCopyFileAsset(RawFileAsset item) {
			RenderFileOperationJobInfoCollection result = new RenderFileOperationJobInfoCollection();
			WebSettingsTemplateLink[] templateLinks = WebProject.SettingsTemplateLink.TemplateLinks;
			foreach (WebSettingsTemplateLink templateLink in templateLinks) {
				if (!templateLink.UseSharedAssetFiles || templateLink.IsPrimary) {
					foreach (OutputFlavor outputFlavor in _storeInformation.OutputFlavorArray) {
						// A fresh clone per job keeps each job's TemplateLink and StoreInformation
						// separate.
						RawFileAsset rawFileAsset = item.CloneLight();
						rawFileAsset.TemplateLink = templateLink;
						rawFileAsset.StoreInformation = _storeInformation.Clone(outputFlavor);
						RenderFileOperationJobInfo todo1 = new RenderFileOperationJobInfo(rawFileAsset) {
							StoreInformation = _storeInformation.Clone(outputFlavor),
							OriginalType = FileOperationOriginalType.FileAsset,
							OperationType = RenderFileOperationType.Copy
						};
						result.Add(todo1);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Copies one file found inside a folder asset, creating one job per qualifying template
		/// link and output flavor. The target keeps the file's path relative to the asset's
		/// effective source folder. It is placed under the link's output base folder and the
		/// asset's DestinationFolderRelative.
		/// </summary>
		IEnumerable<RenderFileOperationJobInfo> GenerateTodoJobCopyFolderAsset(string sourceFilePath, WebFolderAsset item) {
			RenderFileOperationJobInfoCollection result = new RenderFileOperationJobInfoCollection();

			string sourceFolder = item.EffectiveSourceFolderAbsolute.FullName;
			string sourceFile = sourceFilePath;
			// Computed once, since it does not depend on the link or flavor.
			string subRelativeFolder = ZlpPathHelper.GetRelativePath(sourceFolder, sourceFile);

			string destFolderRelative = item.DestinationFolderRelative;

			WebSettingsTemplateLink[] templateLinks = WebProject.SettingsTemplateLink.TemplateLinks;
			foreach (WebSettingsTemplateLink templateLink in templateLinks) {
				if (!templateLink.UseSharedAssetFiles || templateLink.IsPrimary) {
					foreach (OutputFlavor outputFlavor in _storeInformation.OutputFlavorArray) {
						string destFilePath = ZlpPathHelper.Combine(templateLink.GetOutputBaseFolder(_storeInformation.Clone(outputFlavor)).FullName, destFolderRelative, subRelativeFolder);

						RenderFileOperationJobInfo todo = new RenderFileOperationJobInfo(WebProject, item.ID, FileOperationOriginalType.FolderAsset, item.GetUserReadableName());
						todo.OperationType = RenderFileOperationType.Copy;
						todo.StoreInformation = _storeInformation.Clone(outputFlavor);
						todo.AbsolutePath1 = sourceFilePath;
						todo.AbsolutePath2 = destFilePath;

						result.Add(todo);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// For each qualifying template link and output flavor, adds a job copying the working-copy
		/// file to the working-copy output path. Unless onlyWorkingCopy is set, it adds a second
		/// job copying the same working-copy file to the content-copy output path, tagged with the
		/// template ID and ContentCopy as sub type. One link and two flavors give four jobs, or two
		/// with onlyWorkingCopy.
		/// </summary>
		internal ICollection<RenderFileOperationJobInfo> GenerateTodoJobCopyImageAsset(WebImageAsset item, bool onlyWorkingCopy = false) {
			RenderFileOperationJobInfoCollection result = new RenderFileOperationJobInfoCollection();
			if (!EmptyHelper.IsNullOrEmpty(item)) {
				WebSettingsTemplateLink[] templateLinks = WebProject.SettingsTemplateLink.TemplateLinks;
				foreach (WebSettingsTemplateLink templateLink in templateLinks) {
					if (!templateLink.UseSharedAssetFiles || templateLink.IsPrimary) {
						foreach (OutputFlavor outputFlavor in _storeInformation.OutputFlavorArray) {
							// Copy working copy image
							RenderFileOperationJobInfo operationInfo = new RenderFileOperationJobInfo(WebProject, item.ID, FileOperationOriginalType.ImageAsset, item.GetUserReadableName());
							// Despite its name, sourceFile holds the output target of the job.
							ZlpFileInfo sourceFile = WebImageAssetFileNameController.GetImageAssetOutputFilePath(item, templateLink, ImageFileVersion.WorkingCopy, _storeInformation.Clone(outputFlavor));
							operationInfo.StoreInformation = _storeInformation.Clone(outputFlavor);
							operationInfo.OperationType = RenderFileOperationType.Copy;
							operationInfo.AbsolutePath1 = item.GetFilePath(ImageFileVersion.WorkingCopy);
							operationInfo.AbsolutePath2 = sourceFile.FullName;
							result.Add(operationInfo);
							// Copy content copy image
							if (!onlyWorkingCopy) {
								operationInfo = new RenderFileOperationJobInfo(WebProject, item.ID, FileOperationOriginalType.ImageAsset, item.GetUserReadableName());
								sourceFile = WebImageAssetFileNameController.GetImageAssetOutputFilePath(item, templateLink, ImageFileVersion.ContentCopy, _storeInformation.Clone(outputFlavor));
								operationInfo.StoreInformation = _storeInformation.Clone(outputFlavor);
								operationInfo.OperationType = RenderFileOperationType.Copy;
								// The source of the content-copy job is still the working-copy
								// file.
								operationInfo.AbsolutePath1 = item.GetFilePath(ImageFileVersion.WorkingCopy);
								operationInfo.AbsolutePath2 = sourceFile.FullName;
								operationInfo.TemplateID = templateLink.GetTemplateProject().ID;
								operationInfo.OriginalSubType = (int)ImageFileVersion.ContentCopy;
								result.Add(operationInfo);
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Unwraps the raw asset and takes both the working and content copies, since
		/// onlyWorkingCopy defaults to false.
		/// </summary>
		IEnumerable<RenderFileOperationJobInfo> GenerateTodoJobCopyImageAsset(RawImageAsset item) {
			return GenerateTodoJobCopyImageAsset(item.ImageAsset);
		}

		/// <summary>
		/// Creates one job per output flavor for a single template file, keeping the file's path
		/// relative to the media root under the link's output media folder. Unlike asset jobs, it
		/// ignores UseSharedAssetFiles and carries ID 0 with no readable name.
		/// </summary>
		RenderFileOperationJobInfoCollection GenerateTodoJobCopyTemplateAsset(ZlpDirectoryInfo rootFolderPath, ZlpFileInfo sourceFilePath, WebSettingsTemplateLink templateLink) {
			RenderFileOperationJobInfoCollection result = new RenderFileOperationJobInfoCollection();
			foreach (OutputFlavor outputFlavor in _storeInformation.OutputFlavorArray) {
				// The relative path does not depend on the flavor, so every iteration computes the
				// same value.
				string subRelativeFolder = ZlpPathHelper.GetRelativePath(rootFolderPath.FullName, sourceFilePath.FullName);
				string destFilePath = ZlpPathHelper.Combine(templateLink.GetOutputTemplateMediaFolder(_storeInformation.Clone(outputFlavor)).FullName, subRelativeFolder);
				RenderFileOperationJobInfo todo = new RenderFileOperationJobInfo(WebProject, 0, FileOperationOriginalType.Template) {
					StoreInformation = _storeInformation.Clone(outputFlavor),
					OperationType = RenderFileOperationType.Copy,
					AbsolutePath1 = sourceFilePath.FullName,
					AbsolutePath2 = destFilePath,
				};
				result.Add(todo);
			}
			return result;
		}

		/// <summary>
		/// Each delete job targets the output path of one qualifying link and flavor and is stored
		/// immediately with Store(). The returned collection stays empty, so the AddTodoJobs call
		/// in AddTodoJobDeleteFileAsset has nothing further to store.
		/// </summary>
		RenderFileOperationJobInfoCollection GenerateTodoJobDeleteFileAsset(WebFileAsset item) {
			RenderFileOperationJobInfoCollection result = new RenderFileOperationJobInfoCollection();
			if (!EmptyHelper.IsNullOrEmpty(item)) {
				WebSettingsTemplateLink[] templateLinks = WebProject.SettingsTemplateLink.TemplateLinks;
				WebFileAssetController controller = new WebFileAssetController(item);
				foreach (WebSettingsTemplateLink templateLink in templateLinks) {
					if (!templateLink.UseSharedAssetFiles || templateLink.IsPrimary) {
						foreach (OutputFlavor outputFlavor in _storeInformation.OutputFlavorArray) {
							RenderFileOperationJobInfo todo = new RenderFileOperationJobInfo(WebProject, item.ID, FileOperationOriginalType.FileAsset, item.GetUserReadableName());
							ZlpFileInfo targetFile = controller.GetFileAssetOutputFilePath(templateLink, _storeInformation.Clone(outputFlavor));
							todo.StoreInformation = _storeInformation.Clone(outputFlavor);
							todo.OperationType = RenderFileOperationType.Delete;
							todo.AbsolutePath1 = targetFile.FullName;
							todo.Store();
						}
					}
				}
			}
			return result;
		}

		 /// <summary>
		 /// For each qualifying link and flavor, adds deletes for the working-copy and content-copy
		 /// output files and for every thumbnail output path the thumbnail controller reports for
		 /// that flavor. Thumbnail jobs get the readable name followed by the thumbnail label in
		 /// parentheses. There is no working-copy-only variant here.
		 /// </summary>
		 RenderFileOperationJobInfoCollection GenerateTodoJobDeleteImageAsset(WebImageAsset item) {
			RenderFileOperationJobInfoCollection result = new RenderFileOperationJobInfoCollection();
			if (!EmptyHelper.IsNullOrEmpty(item)) {
				WebSettingsTemplateLink[] templateLinks = WebProject.SettingsTemplateLink.TemplateLinks;
				foreach (WebSettingsTemplateLink templateLink in templateLinks) {
					if (!templateLink.UseSharedAssetFiles || templateLink.IsPrimary) {
						foreach (OutputFlavor outputFlavor in _storeInformation.OutputFlavorArray) {
							// Delete working copy image
							RenderFileOperationJobInfo operationInfo = new RenderFileOperationJobInfo(WebProject, item.ID, FileOperationOriginalType.ImageAsset, item.GetUserReadableName());
							ZlpFileInfo targetFile = WebImageAssetFileNameController.GetImageAssetOutputFilePath(item, templateLink, ImageFileVersion.WorkingCopy, _storeInformation.Clone(outputFlavor));
							operationInfo.StoreInformation = _storeInformation.Clone(outputFlavor);
							operationInfo.OperationType = RenderFileOperationType.Delete;
							operationInfo.AbsolutePath1 = targetFile.FullName;
							result.Add(operationInfo);
							// Delete content copy image
							operationInfo = new RenderFileOperationJobInfo(WebProject, item.ID, FileOperationOriginalType.ImageAsset, item.GetUserReadableName());
							targetFile = WebImageAssetFileNameController.GetImageAssetOutputFilePath(item, templateLink, ImageFileVersion.ContentCopy, _storeInformation.Clone(outputFlavor));
							operationInfo.StoreInformation = _storeInformation.Clone(outputFlavor);
							operationInfo.OperationType = RenderFileOperationType.Delete;
							operationInfo.AbsolutePath1 = targetFile.FullName;
							result.Add(operationInfo);
							// Delete thumbnail image
							IEnumerable<ZlpFileInfo> targetFiles = new WebImageAssetThumbnailController(item).GetImageAssetThumbnailImageOutputFilePaths(_storeInformation.Clone(outputFlavor));
							foreach (ZlpFileInfo targetThumbnailFile in targetFiles) {
								operationInfo = new RenderFileOperationJobInfo(WebProject, item.ID, FileOperationOriginalType.ImageAsset, string.Format("{0} ({1})",  item.GetUserReadableName(), Resources.SR_Thumbnail)){
									StoreInformation = _storeInformation.Clone(outputFlavor),
									OperationType = RenderFileOperationType.Delete,
									AbsolutePath1 = targetThumbnailFile.FullName,
								};
								result.Add(operationInfo);
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Deletes a page's output for every template link, shared or not, and every output flavor.
		/// This covers the page file itself plus each file beside it matching "*.frame" and the
		/// page extension; for example, page.html yields the filter *.frame.html. The output path
		/// comes from the storeInformation parameter cloned per flavor, while the jobs record a
		/// clone of _storeInformation.
		/// </summary>
		RenderFileOperationJobInfoCollection GenerateTodoJobDeletePage(WebPage item, StoreInformation storeInformation) {
			RenderFileOperationJobInfoCollection result = new RenderFileOperationJobInfoCollection();
			if (!EmptyHelper.IsNullOrEmpty(item)) {
				WebSettingsTemplateLink[] templateLinks = WebProject.SettingsTemplateLink.TemplateLinks;
				foreach (WebSettingsTemplateLink templateLink in templateLinks) {
					foreach (OutputFlavor outputFlavor in _storeInformation.OutputFlavorArray) {
						string fileToRemove = WebProject.PageManager.GetAbsolutePageOutputFilePath(item, templateLink.GetTemplateProject(), storeInformation.Clone(outputFlavor)).FullName;
						RenderFileOperationJobInfo itemTodo = new RenderFileOperationJobInfo(WebProject, item.ID, FileOperationOriginalType.Page, item.GetUserReadableName()) {
							ProjectFolderID = item.ProjectFolderID,
							StoreInformation = _storeInformation.Clone(outputFlavor),
							OperationType = RenderFileOperationType.Delete,
							AbsolutePath1 = fileToRemove
						};
						result.Add(itemTodo);
						// Generate frame extensions
						string filter = "*.frame" + ZlpPathHelper.GetExtension(fileToRemove);
						ZlpSplittedPath folder = ZlpPathHelper.SplitPath(fileToRemove);
						// Frame files are found by listing the folder now, so frame files created
						// after generation are not included. A missing folder contributes only the
						// page job.
						if (ZlpIOHelper.DirectoryExists(folder.DriveOrShareAndDirectory)) {
							ZlpFileInfo[] frameFilesToRemove = ZlpIOHelper.GetFiles(folder.DriveOrShareAndDirectory, filter);
							foreach (ZlpFileInfo frameFileToRemove in frameFilesToRemove) {
								// Each frame file gets its own clone, so changing AbsolutePath1
								// does not alter the page job already added.
								RenderFileOperationJobInfo itemTodoClone = itemTodo.Clone() as RenderFileOperationJobInfo; // this item must not be shared...!
								if (itemTodoClone != null) {
									itemTodoClone.OperationType = RenderFileOperationType.Delete;
									itemTodoClone.AbsolutePath1 = frameFileToRemove.FullName;
									result.Add(itemTodoClone);
								}
							}
						}
					}
				}
			}
			return result;
		}
		#endregion GenerateTodoJobCopyAsset

		#region GenerateTodoJobCopyAll
		/// <summary>
		/// Collects copy jobs for every raw file asset the asset manager returns for this store
		/// information. A null result gives an empty collection.
		/// </summary>
		IEnumerable<RenderFileOperationJobInfo> GenerateTodoJobCopyAllFileAssets() {
			RenderFileOperationJobInfoCollection result = new RenderFileOperationJobInfoCollection();
			IEnumerable<RawFileAsset> fileAssets = WebProject.AssetManager.GetAllRawFileAssets(_storeInformation);
			if (fileAssets != null) {
				foreach (RawFileAsset fileAsset in fileAssets) {
					result.AddRange(GenerateTodoJobCopyFileAsset(fileAsset));
				}
			}
			return result;
		}

		/// <summary>
		/// Does the same for raw image assets, each of which gives both working-copy and
		/// content-copy jobs.
		/// </summary>
		IEnumerable<RenderFileOperationJobInfo> GenerateTodoJobCopyAllImageAssets() {
			RenderFileOperationJobInfoCollection result = new RenderFileOperationJobInfoCollection();
			IEnumerable<RawImageAsset> imageAssets = WebProject.AssetManager.GetAllRawImageAssets(_storeInformation);
			if (imageAssets != null) {
				foreach (RawImageAsset imageAsset in imageAssets) {
					result.AddRange(GenerateTodoJobCopyImageAsset(imageAsset));
				}
			}
			return result;
		}

		/// <summary>
		/// Expands each folder asset into its dynamic folder paths and creates copy jobs for each
		/// path. The progress index counts paths across all folder assets.
		/// </summary>
		IEnumerable<RenderFileOperationJobInfo> GenerateTodoJobCopyAllFolderAssets() {
			RenderFileOperationJobInfoCollection result = new RenderFileOperationJobInfoCollection();
			WebFolderAssetCollection folderAssets = WebProject.AssetManager.GetAllFolderAssets();
			if (folderAssets != null) {
                if (RenderGui != null) {
                    RenderGui.Log(string.Format(Resources.Str_RenderFileOperationManager_CopyingAllFolders, folderAssets.Count));
                }
				int index = 0;
				foreach (WebFolderAsset folderAsset in folderAssets) {
					IEnumerable<string> dynamicFolderPaths = WebProject.AssetManager.GetAllDynamicFolderPaths(folderAsset);
					if (dynamicFolderPaths != null) {
						foreach (string dynamicFolderPath in dynamicFolderPaths) {
							index++;
							if (RenderGui != null) {
								RenderGui.SetCompleteProgressText(string.Format(Resources.Str_RenderFileOperationManager_ProcessingFolder, index, ZlpPathHelper.GetFileNameFromFilePath(dynamicFolderPath)));
							}
							result.AddRange(GenerateTodoJobCopyFolderAsset(dynamicFolderPath, folderAsset));
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Creates copy jobs for every non-hidden file under each template link's media folder,
		/// without the change check used by DetectAndMarkModifiedTemplateAssets. A null link array
		/// gives an empty collection.
		/// </summary>
		public IEnumerable<RenderFileOperationJobInfo> GenerateTodoJobCopyAllTemplateAssets() {
			RenderFileOperationJobInfoCollection result = new RenderFileOperationJobInfoCollection();
            if (RenderGui != null) {
                RenderGui.Log(Resources.Str_RenderFileOperationManager_CopyingAllTemplateFiles);
            }
			WebSettingsTemplateLink[] templateLinks = WebProject.SettingsTemplateLink.TemplateLinks;
			if (templateLinks != null) {
				foreach (var templateLink in templateLinks) {
					ZlpDirectoryInfo rootFolderPath = templateLink.GetTemplateProject().Settings.MediaFolder;
					// The media root is passed twice: once as the fixed base for relative paths
					// and once as the first folder to walk.
					doGenerateTodoJobCopyAllTemplateAssets(result, templateLink, rootFolderPath, rootFolderPath, 0);
				}
			}
			return result;
		}

		/// <summary>
		/// Handles the files of one folder, then recurses into subfolders not treated as system or
		/// hidden. index is passed by value, so a subfolder's numbering starts from the parent's
		/// count at the moment of the call and does not advance the parent's count.
		/// </summary>
		void doGenerateTodoJobCopyAllTemplateAssets(List<RenderFileOperationJobInfo> result, WebSettingsTemplateLink templateLink, ZlpDirectoryInfo rootFolderPath, ZlpDirectoryInfo folder, int index) {
			ZlpFileInfo[] files = folder.GetFiles();
			foreach (ZlpFileInfo file in files) {
				if (!ProducerFileHelper.IsSystemOrHiddenFile(file, WebProject.AdditionalFileSubStringsToTreatAsSystemOrHidden)) {
					index++;
					if (RenderGui != null) {
						RenderGui.SetCompleteProgressText(string.Format(Resources.Str_RenderFileOperationManager_ProcessingTemplateFile, index, file.Name));
					}
					result.AddRange(GenerateTodoJobCopyTemplateAsset(rootFolderPath, file, templateLink));
				}
			}
			ZlpDirectoryInfo[] folders = folder.GetDirectories();
			foreach (ZlpDirectoryInfo subFolder in folders) {
				if (!ProducerFileHelper.IsSystemOrHiddenFolder(subFolder, WebProject.AdditionalFolderSubStringsToTreatAsSystemOrHidden)) {
					doGenerateTodoJobCopyAllTemplateAssets(result, templateLink, rootFolderPath, subFolder, index);
				}
			}
		}

		/// <summary>
		/// Generates jobs for all four asset categories in a fixed order: file, image, folder and
		/// template assets.
		/// </summary>
		RenderFileOperationJobInfoCollection GenerateTodoJobCopyAllPeripheralFiles() {
			RenderFileOperationJobInfoCollection result = new RenderFileOperationJobInfoCollection();
			result.AddRange(GenerateTodoJobCopyAllFileAssets());
			result.AddRange(GenerateTodoJobCopyAllImageAssets());
			result.AddRange(GenerateTodoJobCopyAllFolderAssets());
			result.AddRange(GenerateTodoJobCopyAllTemplateAssets());
			return result;
		}

		/// <summary>
		/// Generates the jobs for the requested categories without storing them, always in the
		/// order file, image, folder, template, whatever the argument order. Duplicates have no
		/// effect, other types such as Page are ignored, and no arguments give an empty collection.
		/// </summary>
		public RenderFileOperationJobInfoCollection GenerateTodoJobCopyAll(params FileOperationOriginalType[] originalTypes) {
			RenderFileOperationJobInfoCollection result = new RenderFileOperationJobInfoCollection();
			if (originalTypes.Length > 0) {
				List<FileOperationOriginalType> list = new List<FileOperationOriginalType>(originalTypes);
				if (list.Contains(FileOperationOriginalType.FileAsset)) {
					result.AddRange(GenerateTodoJobCopyAllFileAssets());
				}
				if (list.Contains(FileOperationOriginalType.ImageAsset)) {
					result.AddRange(GenerateTodoJobCopyAllImageAssets());
				}
				if (list.Contains(FileOperationOriginalType.FolderAsset)) {
					result.AddRange(GenerateTodoJobCopyAllFolderAssets());
				}
				if (list.Contains(FileOperationOriginalType.Template)) {
					result.AddRange(GenerateTodoJobCopyAllTemplateAssets());
				}
			}
			return result;
		}
		#endregion GenerateTodoJobCopyAll

		#region AddTodoJobs
		/// <summary>
		/// Used by DetectAndMarkModifiedTemplateAssets to store template copy jobs as soon as a
		/// change is found.
		/// </summary>
		void AddTodoJobCopyTemplateAsset(ZlpDirectoryInfo rootFolderPath, ZlpFileInfo sourceFilePath, WebSettingsTemplateLink templateLink) {
			AddTodoJobs(GenerateTodoJobCopyTemplateAsset(rootFolderPath, sourceFilePath, templateLink));
		}

		public void AddTodoJobDeleteFileAsset(WebFileAsset item) {
			AddTodoJobs(GenerateTodoJobDeleteFileAsset(item));
		}

		public void AddTodoJobCopyFileAsset(WebFileAsset item) {
			AddTodoJobs(GenerateTodoJobCopyFileAsset(item));
		}

		public void AddTodoJobCopyImageAsset(WebImageAsset item) {
			AddTodoJobs(GenerateTodoJobCopyImageAsset(item));
		}

		public void AddTodoJobDeleteImageAsset(WebImageAsset item) {
			AddTodoJobs(GenerateTodoJobDeleteImageAsset(item));
		}

		public void AddTodoJobDeletePage(WebPage item, StoreInformation storeInformation) {
			AddTodoJobs(GenerateTodoJobDeletePage(item, storeInformation));
		}

		/// <summary>
		/// Stores copy jobs for every file, image, folder and template asset in one go.
		/// </summary>
		public void AddTodoJobCopyAllPeripheralFiles() {
			AddTodoJobs(GenerateTodoJobCopyAllPeripheralFiles());
		}

		#endregion AddTodoJobs

		#region ClearCache
		/// <summary>
		/// Removes every stored job, whatever its type, flavor or original type.
		/// </summary>
		public void ClearCacheAll() {
			WebProject.DataQuerier.ExecuteNonQuery(
				@"DELETE 
				FROM [RenderFileOperationJob]", new DataCacheInformation("RenderFileOperationJob")
			);
		}

		/// <summary>
		/// Removes stored jobs of the given original types that are not deletes and match the
		/// manager's flavor filter, so queued deletes are kept. The first type is a required
		/// parameter, so the list is never empty and the type filter always applies. For example,
		/// ClearCache(FileAsset) yields " AND ( [OriginalType]=n ) ".
		/// </summary>
		public void ClearCache(FileOperationOriginalType originalType, params FileOperationOriginalType[] originalTypes) {
			string condition_originalType = string.Empty;
			List<FileOperationOriginalType> typesList = new List<FileOperationOriginalType>() { originalType };
			typesList.AddRange(originalTypes);
			if (typesList.Count > 0) {
				foreach (FileOperationOriginalType curoriginalType in typesList) {
					if (!string.IsNullOrEmpty(condition_originalType))
						condition_originalType += " OR ";
					condition_originalType += string.Format("[OriginalType]={0}", (int)curoriginalType);
				}
				condition_originalType = string.Format(" AND ( {0} ) ", condition_originalType);
			}

			string sql1 = string.Format(
				@"DELETE FROM [RenderFileOperationJob] 
					WHERE [Type]<>{0} 
					AND ({1})
					{2}", (int)RenderFileOperationType.Delete, getOutputFlavorFilterSql(), condition_originalType);

			WebProject.DataQuerier.ExecuteNonQuery(sql1, new DataCacheInformation("RenderFileOperationJob"));
		}
		#endregion ClearCache

		#region Static Helpers
		/// <summary>
		/// Stores each job through its own Store call; null or empty input does nothing. Because it
		/// is static, it can store jobs produced outside an instance.
		/// </summary>
		public static void AddTodoJobs(ICollection<RenderFileOperationJobInfo> infos) {
			if (infos != null && infos.Count > 0) {
				foreach (RenderFileOperationJobInfo info in infos) {
					info.Store();
				}
			}
		}
		#endregion Static Helpers
	}
	#endregion RenderFileOperationManager
}
