/*
 * Holds the parameters for a publish run: the project, the result of cloning the given store
 * information, page and non-page job collections, and flags saying whether copy and non-copy jobs
 * are processed. Derived classes fill the job collections with the protected helpers. Each helper
 * opens a PublishFileOperationManager for the project and a given store information, runs one or
 * more queries for each operation type and merges the results with UnionWith into a single
 * collection. The "Dirty" helpers return only jobs reported as dirty; the "All" helpers also add
 * the jobs made by GenerateTodoJobCopyAll. EverSetNonPageJobsToCopy records whether the non-page
 * collection was ever assigned.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.Helper;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PublishingSettings;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing
{
	public class PublishEngineParameterInfo
	{
		#region Fields

			/// <summary>
			/// Holds the result of storeInformation.Clone(), not the instance passed in; a null
			/// argument fails in the constructor.
			/// </summary>
			private readonly StoreInformation _storeInformation;
			private readonly WebProject _webProject;

		#endregion Fields 

		/// <summary>
		/// Set only by the NonPageJobsToCopy setter and never reset; PageJobsToCopy has no such
		/// flag.
		/// </summary>
		private bool _everSetNonPageJobsToCopy;

		private PublishFileOperationJobInfoCollection _nonPageJobsToCopy;

		private PublishFileOperationJobInfoCollection _pageJobsToCopy;

		/// <summary>
		/// Both flags default to true; WantProcessCopyJobs can be changed only by derived classes,
		/// WantProcessNonCopyJobs by anyone.
		/// </summary>
		private bool _wantProcessCopyJobs = true;

		private bool _wantProcessNonCopyJobs = true;

		#region Constructors 

			protected PublishEngineParameterInfo(WebProject webProject, StoreInformation storeInformation)
			{
				_webProject		= webProject;
				_storeInformation	= storeInformation.Clone();
			}

		#endregion Constructors 

		#region Properties 

			public StoreInformation StoreInformation { get { return _storeInformation; } }

			public PublishFileOperationJobInfoCollection PageJobsToCopy
			{
				// Creates an empty collection on first read, so the getter never returns null and
				// callers can add to it directly.
				get { return _pageJobsToCopy ?? (_pageJobsToCopy = new PublishFileOperationJobInfoCollection()); }
				// Stores a new collection built from value rather than value itself.
				set { _pageJobsToCopy = new PublishFileOperationJobInfoCollection(value); }
			}

			public PublishFileOperationJobInfoCollection NonPageJobsToCopy
			{
				get { return _nonPageJobsToCopy ?? (_nonPageJobsToCopy = new PublishFileOperationJobInfoCollection()); }
				// Any assignment, even of an empty collection, flips EverSetNonPageJobsToCopy to
				// true for good.
				set { _everSetNonPageJobsToCopy = true; _nonPageJobsToCopy = new PublishFileOperationJobInfoCollection(value); }
			}

			/// <summary>
			///  tells if the user chose the no-rebuild-build-mode, by
			///  never setting NonPageJobsToCopy.
			/// </summary>
			public bool EverSetNonPageJobsToCopy
			{
				get { return _everSetNonPageJobsToCopy; }
			}

			public bool WantProcessNonCopyJobs
			{
				get { return _wantProcessNonCopyJobs; }
				set { _wantProcessNonCopyJobs = value; }
			}

			public bool WantProcessCopyJobs
			{
				get { return _wantProcessCopyJobs; }
				protected set { _wantProcessCopyJobs = value; }
			}

			/// <summary>
			/// Constant true with no setter, so no caller can relax it.
			/// </summary>
			public bool TreatWarningsAsErrors { get { return true; } }

		#endregion Properties 

		#region Methods 

			/// <summary>
			/// A single query: dirty Backup jobs for pages; the manager is disposed after its
			/// result is returned.
			/// </summary>
			protected PublishFileOperationJobInfoCollection GetPredefinedDirtyPageCopyJobs(StoreInformation versioningVersion)
			{
				using (var publishFileOperationManager = new PublishFileOperationManager(_webProject, versioningVersion)) {
					return publishFileOperationManager.GetAllDirtyJobs(PublishFileOperationType.Backup,
						FileOperationOriginalType.Page
					);
				}
			}

			/// <summary>
			/// Merges dirty jobs of five operation types (Delete, Copy, Command, Backup, Modify)
			/// for the five non-page origin types, so five queries run against one manager.
			/// </summary>
			protected PublishFileOperationJobInfoCollection GetPredefinedDirtyNonPageCopyJobs(StoreInformation versioningVersion)
			{
				using (var publishFileOperationManager = new PublishFileOperationManager(_webProject, versioningVersion)) {
					var result	= new PublishFileOperationJobInfoCollection();
					result.UnionWith(publishFileOperationManager.GetAllDirtyJobs(PublishFileOperationType.Delete,
						FileOperationOriginalType.PlainFileOperation,
						FileOperationOriginalType.FileAsset,
						FileOperationOriginalType.FolderAsset,
						FileOperationOriginalType.ImageAsset,
						FileOperationOriginalType.Template
					));
					result.UnionWith(publishFileOperationManager.GetAllDirtyJobs(PublishFileOperationType.Copy,
						FileOperationOriginalType.PlainFileOperation,
						FileOperationOriginalType.FileAsset,
						FileOperationOriginalType.FolderAsset,
						FileOperationOriginalType.ImageAsset,
						FileOperationOriginalType.Template
					));
					result.UnionWith(publishFileOperationManager.GetAllDirtyJobs(PublishFileOperationType.Command,
						FileOperationOriginalType.PlainFileOperation,
						FileOperationOriginalType.FileAsset,
						FileOperationOriginalType.FolderAsset,
						FileOperationOriginalType.ImageAsset,
						FileOperationOriginalType.Template
					));
					result.UnionWith(publishFileOperationManager.GetAllDirtyJobs(PublishFileOperationType.Backup,
						FileOperationOriginalType.PlainFileOperation,
						FileOperationOriginalType.FileAsset,
						FileOperationOriginalType.FolderAsset,
						FileOperationOriginalType.ImageAsset,
						FileOperationOriginalType.Template
					));
					result.UnionWith(publishFileOperationManager.GetAllDirtyJobs(PublishFileOperationType.Modify,
						FileOperationOriginalType.PlainFileOperation,
						FileOperationOriginalType.FileAsset,
						FileOperationOriginalType.FolderAsset,
						FileOperationOriginalType.ImageAsset,
						FileOperationOriginalType.Template
					));
					return result;
				}
			}

			/// <summary>
			/// Pages get dirty Backup jobs plus the copy-all jobs from GenerateTodoJobCopyAll,
			/// unlike GetPredefinedDirtyPageCopyJobs, which returns only the Backup query.
			/// </summary>
			protected PublishFileOperationJobInfoCollection GetPredefinedAllPageCopyJobs(StoreInformation storeInformation)
			{
				using (var publishFileOperationManager = new PublishFileOperationManager(_webProject, storeInformation)) {
					var result	= new PublishFileOperationJobInfoCollection();
					result.UnionWith(publishFileOperationManager.GetAllDirtyJobs(PublishFileOperationType.Backup,
						FileOperationOriginalType.Page
					));
					result.UnionWith(publishFileOperationManager.GenerateTodoJobCopyAll(
						FileOperationOriginalType.Page
					));
					return result;
				}
			}

			/// <summary>
			/// Runs the same five dirty queries as GetPredefinedDirtyNonPageCopyJobs and adds the
			/// copy-all jobs; for example, a project with one dirty image asset gets that asset's
			/// dirty jobs plus every job GenerateTodoJobCopyAll yields for the five types.
			/// </summary>
			protected PublishFileOperationJobInfoCollection GetPredefinedAllNonPageCopyJobs(StoreInformation versioningVersion)
			{
				using (var publishFileOperationManager = new PublishFileOperationManager(_webProject, versioningVersion)) {
					var result	= new PublishFileOperationJobInfoCollection();
					result.UnionWith(publishFileOperationManager.GetAllDirtyJobs(PublishFileOperationType.Delete,
						FileOperationOriginalType.PlainFileOperation,
						FileOperationOriginalType.FileAsset,
						FileOperationOriginalType.FolderAsset,
						FileOperationOriginalType.ImageAsset,
						FileOperationOriginalType.Template
					));
					result.UnionWith(publishFileOperationManager.GetAllDirtyJobs(PublishFileOperationType.Copy,
						FileOperationOriginalType.PlainFileOperation,
						FileOperationOriginalType.FileAsset,
						FileOperationOriginalType.FolderAsset,
						FileOperationOriginalType.ImageAsset,
						FileOperationOriginalType.Template
					));
					// This is the only step absent from GetPredefinedDirtyNonPageCopyJobs; it runs
					// after the Delete and Copy queries and before the Command, Backup and Modify
					// ones.
					result.UnionWith(publishFileOperationManager.GenerateTodoJobCopyAll(
						FileOperationOriginalType.PlainFileOperation,
						FileOperationOriginalType.FileAsset,
						FileOperationOriginalType.FolderAsset,
						FileOperationOriginalType.ImageAsset,
						FileOperationOriginalType.Template
					));
					result.UnionWith(publishFileOperationManager.GetAllDirtyJobs(PublishFileOperationType.Command,
						FileOperationOriginalType.PlainFileOperation,
						FileOperationOriginalType.FileAsset,
						FileOperationOriginalType.FolderAsset,
						FileOperationOriginalType.ImageAsset,
						FileOperationOriginalType.Template
					));
					result.UnionWith(publishFileOperationManager.GetAllDirtyJobs(PublishFileOperationType.Backup,
						FileOperationOriginalType.PlainFileOperation,
						FileOperationOriginalType.FileAsset,
						FileOperationOriginalType.FolderAsset,
						FileOperationOriginalType.ImageAsset,
						FileOperationOriginalType.Template
					));
					result.UnionWith(publishFileOperationManager.GetAllDirtyJobs(PublishFileOperationType.Modify,
						FileOperationOriginalType.PlainFileOperation,
						FileOperationOriginalType.FileAsset,
						FileOperationOriginalType.FolderAsset,
						FileOperationOriginalType.ImageAsset,
						FileOperationOriginalType.Template
					));
					return result;
				}
			}

		#endregion Methods 

	}
}
