/*
 * Queues publish file operations (copy a file, delete a file, run an FTP command) for a web
 * project, stores them in the PublishFileOperationJob table and later replays them through a
 * pluggable implementation. The Generate methods build job objects for pages, assets, templates
 * and plain files without storing anything. The matching Add methods put those jobs into an
 * in-memory buffer and raise PublishJobsAdded. FlushJobs writes the buffer to the table, and most
 * readers, ProcessJobs, DeleteAll and Dispose call it first so they see jobs added in this
 * session. ProcessJobs reads stored jobs in date order, runs each one that passes the page filter
 * through ProcessJob, and deletes its row afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Common.Collections;
using Zeta.EnterpriseLibrary.Common.IO;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Base;
using Zeta.EnterpriseLibrary.Data.Caching;
using Zeta.EnterpriseLibrary.Data.Common;
using Zeta.EnterpriseLibrary.Logging;
using NorvoFen.RuntimeBase.Code.Collections;
using NorvoFen.RuntimeBase.Code.Sys;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets.Directors;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Managers;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Code.Publishing
{
	/// <summary>
	/// Jobs added through one instance live only in that instance's buffer until it flushes, so
	/// other instances and direct table queries do not see them before then.
	/// </summary>
	public class PublishFileOperationManager : WebFileOperationManagerBase, IDisposable
	{
		/// <summary>
		/// Page IDs that limit which page jobs ProcessJobs runs; empty means no limit. It is
		/// readonly and created here, so it is never null.
		/// </summary>
		readonly IntCollection _pageIDsToCopyFilter = new IntCollection();

		/// <summary>
		/// Jobs added through addTodoJobs and not yet written; FlushJobs writes them and empties
		/// it.
		/// </summary>
		readonly PublishFileOperationJobInfoCollection _infosToFlushToDB = new PublishFileOperationJobInfoCollection();

		/// <summary>
		/// With this constructor _gui stays null, so a copy job whose local file is missing
		/// produces no warning.
		/// </summary>
		public PublishFileOperationManager(WebProject webProject, VersioningVersion versioningVersion)
			: base(webProject)
		{
			_versioningVersion = versioningVersion;
		}

		/// <summary>
		/// With this constructor _versioningVersion keeps its default, and that value is what the
		/// file and image asset generators pass to the output path directors.
		/// </summary>
		public PublishFileOperationManager(WebProject webProject, IRenderGui gui)
			: base(webProject)
		{
			_gui = gui;
		}

		/// <summary>
		/// Jobs that are still buffered when the object is collected without Dispose are not
		/// written, because the database objects may already be finalized.
		/// </summary>
		~PublishFileOperationManager()
		{
			_isDisposed = true;
		}

		#region IDisposable Members

		public void Dispose()
		{
			doDispose();
			// The finalizer only sets the disposed flag, and the flush has already run here, so
			// finalization is no longer needed.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Dispose flushes buffered jobs to the database. The flag makes sure
		/// this happens at most once.
		/// </summary>
		private void doDispose()
		{
			if (!_isDisposed)
			{
				_isDisposed = true;

				FlushJobs();
			}
		}

		#endregion

		/// <summary>
		/// The filter is replaced, not extended; passing null or an empty collection clears it so
		/// every job passes matchPageFilter.
		/// </summary>
		public void SetTodoJobCopyPageFilter(IntCollection pageIDs)
		{
			_pageIDsToCopyFilter.Clear();

			if (pageIDs != null)
			{
				_pageIDsToCopyFilter.AddRange(pageIDs);
			}
		}

		/// <summary>
		/// Runs stored jobs oldest first. After each processed job the table is read again and the
		/// scan restarts at row 0, because the job may have changed stored data. Example with
		/// filter {7} and rows A (page 5), B (page 7), C (delete): A is skipped, B runs and is
		/// deleted, reload gives A, C; A is skipped, C runs; reload gives A; A is skipped and the
		/// loop ends with A still stored.
		/// </summary>
		public void ProcessJobs()
		{
			// Buffered jobs must reach the table first or this run would not see them.
			FlushJobs();

			DataTable table = WebProject.DataQuerier.ExecuteTable(
				@"SELECT *
				FROM [PublishFileOperationJob] 
				ORDER BY [Date] ASC, [ID] ASC",
					new DataCacheInformation("PublishFileOperationJob"));

			if (table != null)
			{
				int index = 0;
				while (true)
				{
					// The reload inside the loop may return null, which ends the loop.
					if (table == null)
						break;

					if (index >= table.Rows.Count)
					{
						break;
					}

					DataRow row = table.Rows[index];

					PublishFileOperationJobInfo info = new PublishFileOperationJobInfo(WebProject);
					info.Load(row);

					// Page jobs outside the filter stay in the table for a later run; delete jobs
					// run regardless of the filter.
					if (matchPageFilter(info)
						||
						info.OperationType == PublishFileOperationType.Delete // always let delete jobs pass the filter, we don't filter them.
						)
					{
						ProcessJob(info);
						// The row is deleted only after ProcessJob returns, so a job that throws
						// stays stored. A copy job skipped for assets or for a missing file
						// returns normally and is therefore deleted.
						info.Delete();

						// reload the table because the operations might have changed stuff production tables
						// and possiblly even published entries
						table = WebProject.DataQuerier.ExecuteTable(
							@"SELECT *
				FROM [PublishFileOperationJob] 
				ORDER BY [Date] ASC, [ID] ASC",
							new DataCacheInformation("PublishFileOperationJob"));
						index = 0;
					}
					else
					{
						// Skipped rows are not removed, so they are read again after every reload.
						index++;
					}
				}
			}
		}

		/// <summary>
		/// A null job is ignored. Implementation must be set before any copy, delete or FTP job
		/// reaches this method, because each branch calls it.
		/// </summary>
		public void ProcessJob(PublishFileOperationJobInfo job)
		{
			if (job != null)
			{
				if (job.OperationType == PublishFileOperationType.Copy)
				{
					// Non-asset jobs always copy; asset jobs copy only when the implementation
					// wants assets.
					if (!job.IsPublishingAsset || _implementation.WantPublishAssets)
					{
						if (_notifySink != null)
						{
							_notifySink.OnProcessCopy(job);
						}


						// A missing local file is only reported, as a warning, when a GUI was
						// supplied.
						if (File.Exists(job.AbsolutePath))
						{
							_implementation.DoCopyFile(new FileInfo(job.AbsolutePath));
						}
						else
						{
							string message = string.Format(Resources.Str_PublishFileOperationManager_LocalFileWasNotFound, job.AbsolutePath);

							if (_gui != null)
							{
								_gui.LogWarning(message);
							}
						}
					}
					else
					{
						LogCentral.Current.LogInfo(
							string.Format("Not publishing job '{0}', because either job doesn't want, or FTP settings turned assets off.", job));
					}
				}
				else if (job.OperationType == PublishFileOperationType.Delete)
				{
					if (_notifySink != null)
					{
						_notifySink.OnProcessDelete(job);
					}


					// Unlike copy, there is no existence check here; the path is passed as it
					// stands.
					_implementation.DoDeleteFile(new FileInfo(job.AbsolutePath));
				}
				else if (job.OperationType == PublishFileOperationType.FtpCommand)
				{
					if (_notifySink != null)
					{
						// For FTP command jobs RelativePath holds the command text, as set by
						// GenerateTodoJobExecuteFtpCommand.
						_notifySink.OnProcessExecuteFtpCommand(job.RelativePath);
					}

					_implementation.DoExecuteFtpCommand(job.RelativePath);
				}
				else
				{
					// ProcessJobs does not catch this, so the row stays stored and the run stops.
					throw new ArgumentException(string.Format("Unknown job operation type '{0}'.", job.OperationType));
				}
			}
		}

		/// <summary>
		/// Returns every stored job, ordered by date and then ID, the same order ProcessJobs uses.
		/// </summary>
		public PublishFileOperationJobInfoCollection GetAllDirtyJobs()
		{
			FlushJobs();

			PublishFileOperationJobInfoCollection result = new PublishFileOperationJobInfoCollection();

			DataTable table = WebProject.DataQuerier.ExecuteTable(
					@"SELECT * 
					FROM [PublishFileOperationJob]
					ORDER BY [Date] ASC, [ID] ASC",
					new DataCacheInformation("PublishFileOperationJob"));

			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					PublishFileOperationJobInfo item = new PublishFileOperationJobInfo(WebProject);
					item.Load(row);

					result.Add(item);
				}
			}

			return result;
		}

		/// <summary>
		/// The job types become an OR group added to the type condition, e.g. two types give " AND
		/// ( [OriginalType]=x OR [OriginalType]=y ) ". No types means no original-type condition.
		/// Results are ordered by ID only.
		/// </summary>
		public PublishFileOperationJobInfoCollection GetAllDirtyJobs(PublishFileOperationType operationType, params FileOperationOriginalType[] originalTypes)
		{
			FlushJobs();

			string originalTypeSql = string.Empty;
			if (originalTypes.Length > 0)
			{
				foreach (FileOperationOriginalType fileOperationOriginalType in originalTypes)
				{
					if (!string.IsNullOrEmpty(originalTypeSql))
					{
						originalTypeSql += " OR ";
					}

					originalTypeSql += string.Format("[OriginalType]={0}", (int)fileOperationOriginalType);
				}

				originalTypeSql = string.Format(" AND ( {0} ) ", originalTypeSql);
			}

			string sql = string.Format(
				@"SELECT * 
					FROM [PublishFileOperationJob]
					WHERE [Type]={0}
					{1}
					ORDER BY [ID]",
					(int)operationType,
					originalTypeSql);
			DataTable table = WebProject.DataQuerier.ExecuteTable(sql, new DataCacheInformation("PublishFileOperationJob"));

			PublishFileOperationJobInfoCollection result = new PublishFileOperationJobInfoCollection();

			if (table != null)
			{
				foreach (DataRow row in table.Rows)
				{
					PublishFileOperationJobInfo item = new PublishFileOperationJobInfo(WebProject);
					item.Load(row);

					result.Add(item);
				}
			}

			return result;
		}

		/// <summary>
		/// Same filter as the overload above, but only the IDs are read and returned.
		/// </summary>
		public IntCollection GetAllDirtyJobIDs(PublishFileOperationType operationType, params FileOperationOriginalType[] originalTypes)
		{
			FlushJobs();

			string originalTypeSql = string.Empty;
			if (originalTypes.Length > 0)
			{
				foreach (FileOperationOriginalType fileOperationOriginalType in originalTypes)
				{
					if (!string.IsNullOrEmpty(originalTypeSql))
					{
						originalTypeSql += " OR ";
					}

					originalTypeSql += string.Format("[OriginalType]={0}", (int)fileOperationOriginalType);
				}

				originalTypeSql = string.Format(" AND ( {0} ) ", originalTypeSql);
			}

			string sql = string.Format(
				@"SELECT [ID] 
					FROM [PublishFileOperationJob]
					WHERE [Type]={0}
					{1}
					ORDER BY [ID]",
					(int)operationType,
					originalTypeSql);
			DataTable table = WebProject.DataQuerier.ExecuteTable(sql, new DataCacheInformation("PublishFileOperationJob"));

			IntCollection result = new IntCollection();

			if (table != null)
			{
				int id;
				foreach (DataRow row in table.Rows)
				{
					// Each ID is read from the row's ID column and added in table order.
					DBHelper.ReadField(out id, row["ID"]);
					result.Add(id);
				}
			}

			return result;
		}

		/// <summary>
		/// Returns all stored job IDs in processing order.
		/// </summary>
		public IntCollection GetAllDirtyJobIDs()
		{
			FlushJobs();

			IntCollection result = new IntCollection();

			DataTable table = WebProject.DataQuerier.ExecuteTable(
				@"SELECT [ID]
				FROM [PublishFileOperationJob]
				ORDER BY [Date] ASC, [ID] ASC",
				new DataCacheInformation("PublishFileOperationJob"));

			if (table != null)
			{
				int id;
				foreach (DataRow row in table.Rows)
				{
					DBHelper.ReadField(out id, row["ID"]);
					result.Add(id);
				}
			}

			return result;
		}

		/// <summary>
		/// Only jobs of the given original type, in processing order.
		/// </summary>
		public IntCollection GetAllDirtyJobIDs(FileOperationOriginalType originalType)
		{
			FlushJobs();

			IntCollection result = new IntCollection();

			DataTable table = WebProject.DataQuerier.ExecuteTable(
				@"SELECT [ID]
					FROM [PublishFileOperationJob]
					WHERE [OriginalType]=@Type
					ORDER BY [Date] ASC, [ID] ASC",
					WebProject.DataQuerier.CreateParameterCollection(
						WebProject.DataQuerier.CreateParameter("Type", (int)originalType)
					),
				new DataCacheInformation("PublishFileOperationJob"));

			if (table != null)
			{
				int id;
				foreach (DataRow row in table.Rows)
				{
					DBHelper.ReadField(out id, row["ID"]);
					result.Add(id);
				}
			}

			return result;
		}

		/// <summary>
		/// Counts stored jobs after flushing the buffer, so buffered jobs are included.
		/// </summary>
		public int GetTotalJobCount()
		{
			FlushJobs();

			int result =
				Convert.ToInt32(
					WebProject.DataQuerier.ExecuteValue(
				@"SELECT COUNT(*)
					FROM [PublishFileOperationJob] ",
					new DataCacheInformation("PublishFileOperationJob")));

			return result;
		}

		/// <summary>
		/// Counts jobs of the given project folder plus global jobs, whose folder ID is 0 or null.
		/// </summary>
		public int GetTotalJobCount(int projectFolderID)
		{
			FlushJobs();

			int result =
				Convert.ToInt32(
				WebProject.DataQuerier.ExecuteValue(
				@"SELECT COUNT(*)
					FROM [PublishFileOperationJob] 
					WHERE [ProjectFolderID]=@ID
					OR [ProjectFolderID]=0
					OR [ProjectFolderID] IS NULL",
					WebProject.DataQuerier.CreateParameterCollection(
						WebProject.DataQuerier.CreateParameter("@ID", projectFolderID)
					),
					new DataCacheInformation("PublishFileOperationJob")));

			return result;
		}

		/// <summary>
		/// Counts only global jobs, those with folder ID 0 or null.
		/// </summary>
		public int GetTotalJobCountGlobalsOnly()
		{
			FlushJobs();

			int result =
				Convert.ToInt32(
					WebProject.DataQuerier.ExecuteValue(
				@"SELECT COUNT(*)
					FROM [PublishFileOperationJob] 
					WHERE [ProjectFolderID]=0 OR [ProjectFolderID] IS NULL",
					new DataCacheInformation("PublishFileOperationJob")));

			return result;
		}

		/// <summary>
		/// Flushing first means buffered jobs are written and then removed with the rest, so the
		/// buffer is empty afterwards too.
		/// </summary>
		public void DeleteAll()
		{
			FlushJobs();

			WebProject.DataQuerier.ExecuteNonQuery(
				@"DELETE 
				FROM [PublishFileOperationJob]",
				new DataCacheInformation("PublishFileOperationJob"));
		}

		/// <summary>
		/// Phase one removes stored jobs that a buffered job replaces; phase two inserts the
		/// buffer. Only stored rows are checked for replacement, so two identical jobs in the
		/// buffer are both inserted.
		/// </summary>
		public void FlushJobs()
		{
			if (_infosToFlushToDB.Count > 0)
			{
				// remove all other jobs that will be overwritten.
				using (IAdoNetUpdater updater = WebProject.DataQuerier.CreateUpdater())
				{
					// The whole table is loaded so matching rows can be found and deleted in
					// memory.
					updater.Open(
						new DataCacheInformation("PublishFileOperationJob"),
						@"SELECT * 
						FROM [PublishFileOperationJob]");

					if (updater.Table.Rows.Count > 0)
					{
						bool removed = false;
						foreach (PublishFileOperationJobInfo info in _infosToFlushToDB)
						{
							// FTP command jobs set AllowDuplicatesInDB, so the same command queued
							// twice stays twice; copy and delete jobs replace older jobs with the
							// same type and path.
							if (!info.AllowDuplicatesInDB) // remove all older versions
							{
								// The path is escaped because it is embedded in a quoted
								// DataTable.Select filter literal.
								string find = string.Format(
									"[Type]={0} AND [Path]='{1}'",
									(int)info.OperationType,
									DBHelper.EscapeSql(info.RelativePath));

								DataRow[] rows = updater.Table.Select(find);

								if (rows != null && rows.Length > 0)
								{
									foreach (DataRow row in rows)
									{
										removed = true;
										row.Delete();
									}
								}
							}
						}

						// The delete is sent only when at least one row was marked.
						if (removed)
						{
							updater.Update(IdentityControl.No);
						}
					}
				}

				// add new entries
				using (IAdoNetUpdater updater = WebProject.DataQuerier.CreateUpdater())
				{
					// At most one existing row is loaded; the updater is only needed here to add
					// new rows.
					updater.Open(
						new DataCacheInformation("PublishFileOperationJob"),
						@"SELECT TOP 1 * 
						FROM [PublishFileOperationJob]");

					foreach (PublishFileOperationJobInfo info in _infosToFlushToDB)
					{
						DataRow row = updater.AddNewRow();
						info.Store(row);
					}

					// The buffer is emptied before Update runs, so if Update throws, these jobs
					// are no longer buffered.
					_infosToFlushToDB.Clear();

					updater.Update(IdentityControl.No);
				}
			}
		}

		/// <summary>
		/// Empty pages and project folders produce no jobs. Every other page gets one copy job per
		/// active template link for its current-version output file, plus one for each frame file
		/// beside it.
		/// </summary>
		public PublishFileOperationJobInfoCollection GenerateTodoJobCopyPage(WebPage item)
		{
			PublishFileOperationJobInfoCollection result = new PublishFileOperationJobInfoCollection();

			if (item != null
				&&
				!item.IsEmpty
				&&
				!item.IsProjectFolder
				)
			{
				WebSettingsTemplateLink[] templateLinks = WebProject.Settings.ActiveTemplateLinks;
				if (templateLinks != null)
				{
					foreach (WebSettingsTemplateLink templateLink in templateLinks)
					{
						FileInfo outputFile = WebProject.PageManager.GetAbsolutePageOutputFilePath(
							item,
							templateLink.TemplateProject,
							VersioningVersion.CurrentVersion
							);

						PublishFileOperationJobInfo info = new PublishFileOperationJobInfo(
							WebProject, item.ID,
							FileOperationOriginalType.Page, false, item.GetUserReadableName())
						{
							ProjectFolderID = item.ProjectFolderID
						};
						// GenerateTodoJobCopy sets path, type and duplicate flag on the info it
						// receives and returns it.
						result.AddRange(GenerateTodoJobCopy(outputFile, info));

						// #67 handle .frameX.
						// copy frame-files
						if (outputFile.Directory != null && outputFile.Directory.Exists)
						{
							// For output "index.html" the pattern is "index*.frame.html", which
							// matches e.g. "index2.frame.html" in the same folder.
							FileInfo[] frameFiles = outputFile.Directory.GetFiles(
								Path.GetFileNameWithoutExtension(outputFile.FullName) + "*.frame" + outputFile.Extension);

							foreach (FileInfo frameFile in frameFiles)
							{
								// A new info is needed per file because GenerateTodoJobCopy writes
								// into the object it gets; reusing one would change the job
								// already in the result.
								info = new PublishFileOperationJobInfo(
									WebProject, item.ID,
									FileOperationOriginalType.Page, false, item.GetUserReadableName())
								{
									ProjectFolderID = item.ProjectFolderID
								};
								result.AddRange(GenerateTodoJobCopy(frameFile, info));
							}
						} // #67 END.
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Recurses through active children, visible or not. A project folder yields no job itself,
		/// but its children are still visited.
		/// </summary>
		public PublishFileOperationJobInfoCollection GenerateTodoJobCopyPageAndChilds(WebPage item)
		{
			PublishFileOperationJobInfoCollection result = new PublishFileOperationJobInfoCollection();

			if (item != null
				&&
				!item.IsEmpty
				)
			{
				result.AddRange(GenerateTodoJobCopyPage(item));

				WebPageCollection childs = WebProject.PageManager.GetPageChildPages(
					item,
					PageRetrieveActiveMode.OnlyActive,
					PageRetrieveVisibilityMode.VisibleAndInvisible);
				if (childs != null)
				{
					foreach (WebPage child in childs)
					{
						result.AddRange(GenerateTodoJobCopyPageAndChilds(child));
					}
				}
			}

			return result;
		}

		/// <summary>
		/// A plain file gets no entity ID, so its OriginalID is the negated hash of its full path.
		/// </summary>
		public PublishFileOperationJobInfoCollection GenerateTodoJobCopy(FileInfo filePath)
		{
			PublishFileOperationJobInfo info = new PublishFileOperationJobInfo(
				WebProject)
			{
				OriginalID = -(filePath.FullName.GetHashCode()),
				OriginalType = FileOperationOriginalType.PlainFileOperation
			};

			return GenerateTodoJobCopy(filePath, info);
		}

		public PublishFileOperationJobInfoCollection GenerateTodoJobDelete(FileInfo filePath)
		{
			PublishFileOperationJobInfo info = new PublishFileOperationJobInfo(
				WebProject)
			{
				OriginalID = -(filePath.FullName.GetHashCode()),
				OriginalType = FileOperationOriginalType.PlainFileOperation
			};

			return GenerateTodoJobDelete(filePath, info);
		}

		/// <summary>
		/// FTP command jobs allow duplicates and carry the command in RelativePath.
		/// </summary>
		public PublishFileOperationJobInfoCollection GenerateTodoJobExecuteFtpCommand(string ftpCommand, bool atTheVeryEnd)
		{
			PublishFileOperationJobInfoCollection result = new PublishFileOperationJobInfoCollection();

			PublishFileOperationJobInfo job = new PublishFileOperationJobInfo(WebProject);
			if (atTheVeryEnd)
			{
				// ProcessJobs orders by date, so a job dated 1000 days ahead sorts after every job
				// dated now.
				job.Date = DateTime.Now.AddDays(1000);
			}
			else
			{
				job.Date = DateTime.Now;
			}
			job.OriginalID = -(ftpCommand.GetHashCode());
			job.RelativePath = ftpCommand;
			job.OriginalType = FileOperationOriginalType.PlainFileOperation;
			job.OperationType = PublishFileOperationType.FtpCommand;
			job.IsPublishingAsset = false;
			job.AllowDuplicatesInDB = true;

			result.Add(job);

			return result;
		}

		/// <summary>
		/// Fills the given info in place and returns it alone in a new collection; the caller keeps
		/// a reference to the same object.
		/// </summary>
		private static PublishFileOperationJobInfoCollection GenerateTodoJobCopy(FileSystemInfo filePath, PublishFileOperationJobInfo info)
		{
			PublishFileOperationJobInfoCollection result = new PublishFileOperationJobInfoCollection();

			info.AbsolutePath = filePath.FullName;
			info.OperationType = PublishFileOperationType.Copy;
			info.AllowDuplicatesInDB = false;

			result.Add(info);

			return result;
		}

		/// <summary>
		/// Same pattern as the copy helper; AllowDuplicatesInDB false lets FlushJobs replace an
		/// older delete job for the same path.
		/// </summary>
		public PublishFileOperationJobInfoCollection GenerateTodoJobDelete(FileInfo filePath, PublishFileOperationJobInfo info)
		{
			PublishFileOperationJobInfoCollection result = new PublishFileOperationJobInfoCollection();

			info.AbsolutePath = filePath.FullName;
			info.OperationType = PublishFileOperationType.Delete;
			info.AllowDuplicatesInDB = false;

			result.Add(info);

			return result;
		}

		/// <summary>
		/// One batch of jobs for every file asset of the current version.
		/// </summary>
		public PublishFileOperationJobInfoCollection GenerateTodoJobCopyAllFileAssets()
		{
			PublishFileOperationJobInfoCollection result = new PublishFileOperationJobInfoCollection();

			WebFileAssetCollection fileAssets = WebProject.AssetManager.GetAllFileAssets(VersioningVersion.CurrentVersion);
			if (fileAssets != null)
			{
				foreach (WebFileAsset fileAsset in fileAssets)
				{
					result.AddRange(GenerateTodoJobCopyFileAsset(fileAsset));
				}
			}

			return result;
		}

		/// <summary>
		/// One batch of jobs for every image asset of the current version, thumbnails included.
		/// </summary>
		public PublishFileOperationJobInfoCollection GenerateTodoJobCopyAllImageAssets()
		{
			PublishFileOperationJobInfoCollection result = new PublishFileOperationJobInfoCollection();

			WebImageAssetCollection imageAssets = WebProject.AssetManager.GetAllImageAssets(VersioningVersion.CurrentVersion);
			if (imageAssets != null)
			{
				foreach (WebImageAsset imageAsset in imageAssets)
				{
					result.AddRange(GenerateTodoJobCopyImageAsset(imageAsset));
				}
			}

			return result;
		}

		public PublishFileOperationJobInfoCollection GenerateTodoJobCopyAllFolderAssets()
		{
			PublishFileOperationJobInfoCollection result = new PublishFileOperationJobInfoCollection();

			// Each folder asset is expanded into its dynamic paths, and every path becomes one
			// copy job per eligible template link.
			WebFolderAssetCollection folderAssets = WebProject.AssetManager.GetAllFolderAssets();
			if (folderAssets != null)
			{
				foreach (WebFolderAsset folderAsset in folderAssets)
				{
					string[] allDynamicFolderPaths = WebProject.AssetManager.GetAllDynamicFolderPaths(folderAsset);
					if (allDynamicFolderPaths != null)
					{
						foreach (string allDynamicFolderPath in allDynamicFolderPaths)
						{
							result.AddRange(GenerateTodoJobCopyFolderAsset(allDynamicFolderPath, folderAsset));
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Walks each active template link's media folder.
		/// </summary>
		public PublishFileOperationJobInfoCollection GenerateTodoJobCopyAllTemplateAssets()
		{
			PublishFileOperationJobInfoCollection result = new PublishFileOperationJobInfoCollection();

			WebSettingsTemplateLink[] templateLinks = WebProject.Settings.ActiveTemplateLinks;
			if (templateLinks != null)
			{
				foreach (WebSettingsTemplateLink templateLink in templateLinks)
				{
					doGenerateTodoJobCopyAllTemplateAssets(result, templateLink, templateLink.TemplateProject.Settings.MediaFolder);
				}
			}

			return result;
		}

		/// <summary>
		/// Recurses into subfolders, skipping system and hidden files and folders as well as the
		/// project's extra name substrings.
		/// </summary>
		void doGenerateTodoJobCopyAllTemplateAssets(Set<PublishFileOperationJobInfo> result, WebSettingsTemplateLink templateLink, DirectoryInfo folder)
		{
			FileInfo[] subFiles = folder.GetFiles();
			foreach (FileInfo subFile in subFiles)
			{
				// #25: Skip system files
				if (!ProducerFileHelper.IsSystemOrHiddenFile(subFile, WebProject.AdditionalFileSubStringsToTreatAsSystemOrHidden))
				{
					result.AddRange(GenerateTodoJobCopyTemplateAsset(subFile.FullName, templateLink));
				}
			}

			DirectoryInfo[] subDirectories = folder.GetDirectories();
			foreach (DirectoryInfo subDirectory in subDirectories)
			{
				// #25: Skip system directories
				if (!ProducerFileHelper.IsSystemOrHiddenFolder(subDirectory, WebProject.AdditionalFolderSubStringsToTreatAsSystemOrHidden))
				{
					doGenerateTodoJobCopyAllTemplateAssets(result, templateLink, subDirectory);
				}
			}
		}

		/// <summary>
		/// All active pages, dirty or clean, each through GenerateTodoJobCopyPage.
		/// </summary>
		public PublishFileOperationJobInfoCollection GenerateTodoJobCopyAllPages()
		{
			PublishFileOperationJobInfoCollection result = new PublishFileOperationJobInfoCollection();

			WebPageCollection pages = WebProject.PageManager.GetAllPagesDeep(
				PageRetrieveActiveMode.OnlyActive,
				PageRetrieveDirtyMode.DirtyAndClean);
			foreach (WebPage page in pages)
			{
				result.AddRange(GenerateTodoJobCopyPage(page));
			}

			return result;
		}

		private PublishFileOperationJobInfoCollection GenerateTodoJobCopyFileAsset(WebFileAsset item)
		{
			PublishFileOperationJobInfoCollection result = new PublishFileOperationJobInfoCollection();

			if (item != null
				&&
				!item.IsEmpty)
			{
				WebSettingsTemplateLink[] templateLinks = WebProject.Settings.ActiveTemplateLinks;
				if (templateLinks != null)
				{
					foreach (WebSettingsTemplateLink templateLink in templateLinks)
					{
						// With shared asset files, only the primary link gets a job, so a shared
						// file is copied once.
						if (!templateLink.UseSharedAssetFiles || templateLink.IsPrimary)
						{
							PublishFileOperationJobInfo info = new PublishFileOperationJobInfo(
								WebProject, item.ID,
								FileOperationOriginalType.FileAsset, true, item.GetUserReadableName());
							// The output path depends on _versioningVersion, which only the first
							// constructor sets.
							FileInfo outputFile = new WebFileAssetDirector(item).GetFileAssetOutputFilePath(templateLink, _versioningVersion);

							result.AddRange(GenerateTodoJobCopy(outputFile, info));
						}
					}
				}
			}

			return result;
		}

		private PublishFileOperationJobInfoCollection GenerateTodoJobCopyImageAsset(WebImageAsset item)
		{
			PublishFileOperationJobInfoCollection result = new PublishFileOperationJobInfoCollection();

			if (item != null
				&&
				!item.IsEmpty)
			{
				WebSettingsTemplateLink[] templateLinks = WebProject.Settings.ActiveTemplateLinks;
				if (templateLinks != null)
				{
					foreach (WebSettingsTemplateLink templateLink in templateLinks)
					{
						if (!templateLink.UseSharedAssetFiles || templateLink.IsPrimary)
						{
							// image files
							PublishFileOperationJobInfo info = new PublishFileOperationJobInfo(
								WebProject, item.ID,
								FileOperationOriginalType.ImageAsset, true, item.GetUserReadableName());
							FileInfo outputFile = new WebImageAssetDirector(item).GetImageAssetOutputFilePath(templateLink, _versioningVersion);

							result.AddRange(GenerateTodoJobCopy(outputFile, info));

							// thumbnail image files
							FileInfo[] thumbnailFilePaths = new WebImageAssetDirector(item).GetImageAssetThumbnailImageOutputFilePaths(templateLink);
							if (thumbnailFilePaths != null)
							{
								foreach (FileInfo thumbnailFilePath in thumbnailFilePaths)
								{
									info = new PublishFileOperationJobInfo(
										WebProject, item.ID,
										FileOperationOriginalType.ImageAsset, true, item.GetUserReadableName());

									result.AddRange(GenerateTodoJobCopy(thumbnailFilePath, info));

								}
							}
						}
					}
				}
			}

			return result;
		}

		private PublishFileOperationJobInfoCollection GenerateTodoJobCopyFolderAsset(string sourcePath, WebFolderAsset item)
		{
			PublishFileOperationJobInfoCollection result = new PublishFileOperationJobInfoCollection();

			string backSlashBeginSource;

			// An absolute source path is used as is; otherwise the backslash prefix below is
			// added.
			if (PathHelper.IsAbsolutePath(item.EffectiveSourceFolderAbsolute.FullName))
			{
				backSlashBeginSource = item.EffectiveSourceFolderAbsolute.FullName;
			}
			else
			{
				// we add a '\'-prefix because the result returned by the WebMedia.GetSourceFolder
				// is relative to the application root. Using a '\'-prefix makes sure
				// that the application root is not added to the source path in
				// the "GetRelativePath"-call.
				backSlashBeginSource = PathHelper.SetBackSlashBegin(item.EffectiveSourceFolderAbsolute.FullName, true);
			}

			string fullSubPath = sourcePath;

			// The source path is made relative to the asset's source folder and any trailing
			// backslash is removed.
			string relativeSubPath = PathHelper.SetBackSlashEnd(
				PathHelper.GetRelativePath(
				backSlashBeginSource,
				fullSubPath),
				false);

			// The destination folder is normalised to backslashes with a leading and trailing
			// backslash before combining.
			string destPath = PathHelper.ConvertForwardSlashsToBackSlashs(item.DestinationFolderRelative);

			destPath = PathHelper.SetBackSlashBegin(destPath, true);
			destPath = PathHelper.SetBackSlashEnd(destPath, true);

			WebSettingsTemplateLink[] templateLinks = WebProject.Settings.ActiveTemplateLinks;
			if (templateLinks != null)
			{
				foreach (WebSettingsTemplateLink templateLink in templateLinks)
				{
					if (!templateLink.UseSharedAssetFiles || templateLink.IsPrimary)
					{
						// Output path is the link's output base folder, then the destination
						// folder, then the relative sub path.
						FileInfo outFile = new FileInfo(
							PathHelper.Combine(
							templateLink.OutputBaseFolder.FullName,
							destPath,
							relativeSubPath)
							);

						PublishFileOperationJobInfo info = new PublishFileOperationJobInfo(
							WebProject, item.ID,
							FileOperationOriginalType.FolderAsset, true, item.GetUserReadableName());
						result.AddRange(GenerateTodoJobCopy(outFile, info));
					}
				}
			}

			return result;
		}

		private PublishFileOperationJobInfoCollection GenerateTodoJobCopyTemplateAsset(string sourcePath, WebSettingsTemplateLink templateLink)
		{
			PublishFileOperationJobInfoCollection result = new PublishFileOperationJobInfoCollection();

			// Only the file name is kept, so files from subfolders of the media folder all map
			// directly into the output template media folder.
			FileInfo outFile = new FileInfo(
				PathHelper.Combine(
				templateLink.OutputTemplateMediaFolder.FullName,
				PathHelper.GetNameWithExtension(sourcePath))
				);

			// Template files have no entity, so OriginalID is 0 and the job is not marked as an
			// asset.
			PublishFileOperationJobInfo info = new PublishFileOperationJobInfo(
				WebProject, 0,
				FileOperationOriginalType.Template, false);
			result.AddRange(GenerateTodoJobCopy(outFile, info));

			return result;
		}

		/// <summary>
		/// Generation runs in a fixed order, file, image, folder, template and page assets,
		/// whatever order the arguments have; a type listed twice is still generated once.
		/// </summary>
		public PublishFileOperationJobInfoCollection GenerateTodoJobCopyAll(params FileOperationOriginalType[] originalTypes)
		{
			PublishFileOperationJobInfoCollection result = new PublishFileOperationJobInfoCollection();

			if (originalTypes.Length > 0)
			{
				List<FileOperationOriginalType> types = new List<FileOperationOriginalType>(originalTypes);
				if (types.Contains(FileOperationOriginalType.FileAsset))
				{
					result.AddRange(GenerateTodoJobCopyAllFileAssets());
				}

				if (types.Contains(FileOperationOriginalType.ImageAsset))
				{
					result.AddRange(GenerateTodoJobCopyAllImageAssets());
				}

				if (types.Contains(FileOperationOriginalType.FolderAsset))
				{
					result.AddRange(GenerateTodoJobCopyAllFolderAssets());
				}

				if (types.Contains(FileOperationOriginalType.Template))
				{
					result.AddRange(GenerateTodoJobCopyAllTemplateAssets());
				}

				if (types.Contains(FileOperationOriginalType.Page))
				{
					result.AddRange(GenerateTodoJobCopyAllPages());
				}
			}

			return result;
		}

		/// <summary>
		/// File asset jobs come before image asset jobs in the result.
		/// </summary>
		public PublishFileOperationJobInfoCollection GenerateTodoJobCopyAllImageAssetsAndFileAssets()
		{
			PublishFileOperationJobInfoCollection result = new PublishFileOperationJobInfoCollection();

			result.AddRange(GenerateTodoJobCopyAllFileAssets());
			result.AddRange(GenerateTodoJobCopyAllImageAssets());

			return result;
		}

		public PublishFileOperationJobInfoCollection GenerateTodoJobCopyAllNonImageAssetsAndNonFileAssets()
		{
			PublishFileOperationJobInfoCollection result = new PublishFileOperationJobInfoCollection();

			result.AddRange(GenerateTodoJobCopyAllFolderAssets());
			result.AddRange(GenerateTodoJobCopyAllTemplateAssets());

			return result;
		}

		/// <summary>
		/// Each Add method only buffers and raises PublishJobsAdded; nothing reaches the table
		/// until FlushJobs.
		/// </summary>
		public void AddTodoJobCopyPage(WebPage item)
		{
			addTodoJobs(GenerateTodoJobCopyPage(item));
		}

		public void AddTodoJobCopyPageAndChilds(WebPage item)
		{
			addTodoJobs(GenerateTodoJobCopyPageAndChilds(item));
		}

		public void AddTodoJobCopy(FileInfo filePath)
		{
			addTodoJobs(GenerateTodoJobCopy(filePath));
		}

		public void AddTodoJobDelete(FileInfo filePath)
		{
			addTodoJobs(GenerateTodoJobDelete(filePath));
		}

		public void AddTodoJobExecuteFtpCommand(string ftpCommand, bool atTheVeryEnd)
		{
			addTodoJobs(GenerateTodoJobExecuteFtpCommand(ftpCommand, atTheVeryEnd));
		}

		public void AddTodoJobCopy(FileInfo filePath, PublishFileOperationJobInfo info)
		{
			addTodoJobs(GenerateTodoJobCopy(filePath, info));
		}

		public void AddTodoJobDelete(FileInfo filePath, PublishFileOperationJobInfo info)
		{
			addTodoJobs(GenerateTodoJobDelete(filePath, info));
		}

		public void AddTodoJobCopyAllFileAssets()
		{
			addTodoJobs(GenerateTodoJobCopyAllFileAssets());
		}

		public void AddTodoJobCopyAllImageAssets()
		{
			addTodoJobs(GenerateTodoJobCopyAllImageAssets());
		}

		public void AddTodoJobCopyAllFolderAssets()
		{
			addTodoJobs(GenerateTodoJobCopyAllFolderAssets());
		}

		public void AddTodoJobCopyAllTemplateAssets()
		{
			addTodoJobs(GenerateTodoJobCopyAllTemplateAssets());
		}

		public void AddTodoJobCopyAllPages()
		{
			addTodoJobs(GenerateTodoJobCopyAllPages());
		}

		public bool IsDirty(WebImageAsset imageAsset)
		{
			return isJobDirty(
				PublishFileOperationType.Copy,
				imageAsset.ID,
				FileOperationOriginalType.ImageAsset);
		}

		public bool IsDirty(WebFileAsset fileAsset)
		{
			return isJobDirty(
				PublishFileOperationType.Copy,
				fileAsset.ID,
				FileOperationOriginalType.FileAsset);
		}

		/// <summary>
		/// This does not flush first, so jobs still in the buffer are not counted.
		/// </summary>
		private bool isJobDirty(PublishFileOperationType operationType, int originalID, FileOperationOriginalType originalType)
		{
			string sql = string.Format(
				@"SELECT COUNT(*)
					FROM [PublishFileOperationJob]
					WHERE [Type]={0}
					AND [OriginalID]={1}
					AND [OriginalType]={2}",
					(int)operationType,
					originalID,
					(int)originalType);

			return ConvertHelper.ToInt32(
				WebProject.DataQuerier.ExecuteValue(
				sql,
				new DataCacheInformation("PublishFileOperationJob"))) > 0;
		}

		/// <summary>
		/// Performs the actual copy, delete and FTP command work for ProcessJob, and decides
		/// whether asset jobs run.
		/// </summary>
		public IPublishFileOperationImplementation Implementation
		{
			get
			{
				return _implementation;
			}
			set
			{
				_implementation = value;
			}
		}

		/// <summary>
		/// Optional; when set it is told about each job before the implementation runs it.
		/// </summary>
		public IPublishFileOperationManagerNotifySink NotifySink
		{
			get
			{
				return _notifySink;
			}
			set
			{
				_notifySink = value;
			}
		}

		/// <summary>
		/// Deletes every stored job except copy jobs. The buffer is not flushed, so buffered jobs
		/// are untouched.
		/// </summary>
		public void ClearCache()
		{
			WebProject.DataQuerier.ExecuteNonQuery(
				@"DELETE 
				FROM [PublishFileOperationJob] 
				WHERE [Type]<>@Type",
					WebProject.DataQuerier.CreateParameterCollection(
						WebProject.DataQuerier.CreateParameter("@Type", (int)PublishFileOperationType.Copy)
						),
				new DataCacheInformation("PublishFileOperationJob"));
		}

		/// <summary>
		/// Deletes all stored jobs without flushing, so buffered jobs survive and are written
		/// later.
		/// </summary>
		public void ClearCacheAll()
		{
			WebProject.DataQuerier.ExecuteNonQuery(
				@"DELETE 
				FROM [PublishFileOperationJob]",
				new DataCacheInformation("PublishFileOperationJob"));
		}

		public void ClearCache(FileOperationOriginalType originalType, params FileOperationOriginalType[] originalTypes)
		{
			string originalTypeSql = string.Empty;
			// The list always holds at least originalType, so the condition below is always met.
			List<FileOperationOriginalType> types = new List<FileOperationOriginalType>(new FileOperationOriginalType[] { originalType });
			types.AddRange(originalTypes);


			if (types.Count > 0)
			{
				foreach (FileOperationOriginalType fileOperationOriginalType in types)
				{
					if (!string.IsNullOrEmpty(originalTypeSql))
					{
						originalTypeSql += " OR ";
					}

					originalTypeSql += string.Format("[OriginalType]={0}", (int)fileOperationOriginalType);
				}

				originalTypeSql = string.Format(" AND ( {0} ) ", originalTypeSql);
			}

			// E.g. with one type this deletes non-copy jobs whose OriginalType equals it; copy
			// jobs of that type stay.
			string sql = string.Format(
				@"DELETE FROM [PublishFileOperationJob] 
				WHERE [Type]<>{0} 
				{1}",
				(int)PublishFileOperationType.Copy,
				originalTypeSql);

			WebProject.DataQuerier.ExecuteNonQuery(
				sql,
				new DataCacheInformation("PublishFileOperationJob"));
		}

		/// <summary>
		/// Null when built with the versioning constructor.
		/// </summary>
		readonly IRenderGui _gui;

		/// <summary>
		/// Set by Dispose and the finalizer; guards against flushing twice.
		/// </summary>
		bool _isDisposed;

		/// <summary>
		/// Set only by the versioning constructor.
		/// </summary>
		readonly VersioningVersion _versioningVersion;

		private EventHandler<PublishJobsAddedEventArgs> _publishJobsAdded;
		public event EventHandler<PublishJobsAddedEventArgs> PublishJobsAdded
		{
			// Synchronized accessors lock on the instance while the handler list changes.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				_publishJobsAdded = (EventHandler<PublishJobsAddedEventArgs>)Delegate.Combine(_publishJobsAdded, value);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				_publishJobsAdded = (EventHandler<PublishJobsAddedEventArgs>)Delegate.Remove(_publishJobsAdded, value);
			}
		}

		/// <summary>
		/// A null collection does nothing. Handlers get the same collection that was buffered, and
		/// run before the method returns.
		/// </summary>
		void addTodoJobs(IEnumerable<PublishFileOperationJobInfo> infos)
		{
			if (infos != null)
			{
				_infosToFlushToDB.AddRange(infos);

				if (_publishJobsAdded != null)
				{
					PublishJobsAddedEventArgs eas = new PublishJobsAddedEventArgs(infos);

					_publishJobsAdded(this, eas);

				}
			}
		}

		/// <summary>
		/// Returns true when the filter is empty, when the job is not a page job, or when the page
		/// ID is listed. Example: filter {3, 8}, page job 8 passes, page job 5 fails, an asset job
		/// passes.
		/// </summary>
		private bool matchPageFilter(WebFileOperationJobInfo info)
		{
			if (_pageIDsToCopyFilter == null ||
				_pageIDsToCopyFilter.Count <= 0)
			{
				return true;
			}

			if (info.OriginalType != FileOperationOriginalType.Page)
			{
				return true;
			}

			if (_pageIDsToCopyFilter.Contains(info.OriginalID))
			{
				return true;
			}

			return false;
		}

		private IPublishFileOperationImplementation _implementation;
		private IPublishFileOperationManagerNotifySink _notifySink;
	}
}
