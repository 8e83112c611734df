/*
 * Holds the settings for one publish run under a single versioning version: which page and
 * non-page file-operation jobs to copy, whether copy and non-copy jobs are processed, and whether
 * warnings count as errors. The static helpers build predefined job lists. Each opens a
 * PublishFileOperationManager for the current host's web project and the given version, queries
 * dirty jobs, and in the "all" variants appends generated copy-all jobs, then disposes the
 * manager. The two job-list properties never return null. A read creates an empty collection on
 * demand, while an assignment stores a freshly constructed collection and records that it was set.
 */
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using Zeta.EnterpriseLibrary.Common.Collections;

using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Managers;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;

namespace NorvoFen.RuntimeBusinessLogic.Code.Publishing
{
    public class PublishEngineParameterInfo
    {
        // ReSharper disable FieldCanBeMadeReadOnly.Local
        PublishFileOperationJobInfoCollection _pageJobsToCopy;

        PublishFileOperationJobInfoCollection _nonPageJobsToCopy;

        /// <summary>
        /// Only the setters turn these flags on and nothing turns them off. Lazy creation in the
        /// getters leaves them false.
        /// </summary>
        private bool _everSetPageJobsToCopy;
        private bool _everSetNonPageJobsToCopy;

        // ReSharper restore FieldCanBeMadeReadOnly.Local

        private readonly VersioningVersion _versioningVersion;
        
        /// <summary>
        /// Returns only dirty Copy jobs for pages. The result is obtained inside the using block,
        /// before the manager is disposed.
        /// </summary>
        public static PublishFileOperationJobInfoCollection GetPredefinedDirtyPageCopyJobs(VersioningVersion versioningVersion)
        {
            using (var pubFOM = new PublishFileOperationManager(Host.Current.WebProject, versioningVersion))
                return pubFOM.GetAllDirtyJobs(PublishFileOperationType.Copy, FileOperationOriginalType.Page);
        }

        /// <summary>
        /// Collects dirty jobs for plain file operations, file, folder and image assets, and
        /// templates. The groups are appended in a fixed order: Delete, then Copy, then FtpCommand.
        /// The resulting list therefore places every delete ahead of every copy, and FTP commands
        /// last.
        /// </summary>
        public static PublishFileOperationJobInfoCollection GetPredefinedDirtyNonPageCopyJobs(VersioningVersion versioningVersion)
        {
            using (var pubFOM = new PublishFileOperationManager(Host.Current.WebProject, versioningVersion))
            {
                var result = new PublishFileOperationJobInfoCollection();
                result.AddRange(pubFOM.GetAllDirtyJobs(PublishFileOperationType.Delete,
                                                       FileOperationOriginalType.
                                                           PlainFileOperation,
                                                       FileOperationOriginalType.
                                                           FileAsset,
                                                       FileOperationOriginalType.
                                                           FolderAsset,
                                                       FileOperationOriginalType.
                                                           ImageAsset, FileOperationOriginalType.Template));
                result.AddRange(pubFOM.GetAllDirtyJobs(PublishFileOperationType.Copy,
                                                       FileOperationOriginalType.
                                                           PlainFileOperation,
                                                       FileOperationOriginalType.
                                                           FileAsset,
                                                       FileOperationOriginalType.
                                                           FolderAsset,
                                                       FileOperationOriginalType.
                                                           ImageAsset, FileOperationOriginalType.Template));
                result.AddRange(pubFOM.GetAllDirtyJobs(PublishFileOperationType.FtpCommand,
                                                       FileOperationOriginalType.
                                                           PlainFileOperation,
                                                       FileOperationOriginalType.
                                                           FileAsset,
                                                       FileOperationOriginalType.
                                                           FolderAsset,
                                                       FileOperationOriginalType.
                                                           ImageAsset, FileOperationOriginalType.Template));

                return result;
            }
        }

        /// <summary>
        /// Starts with the dirty page copies, then appends the generated copy-all page jobs after
        /// them. Both calls share one manager instance.
        /// </summary>
        public static PublishFileOperationJobInfoCollection GetPredefinedAllPageCopyJobs(VersioningVersion versioningVersion)
        {
            using (var pubFOM = new PublishFileOperationManager(Host.Current.WebProject, versioningVersion))
            {
                var result = new PublishFileOperationJobInfoCollection();
                result.AddRange(pubFOM.GetAllDirtyJobs(PublishFileOperationType.Copy, FileOperationOriginalType.Page));
                result.AddRange(pubFOM.GenerateTodoJobCopyAll(FileOperationOriginalType.Page));

                return result;
            }
        }

        /// <summary>
        /// Uses the same three dirty groups as GetPredefinedDirtyNonPageCopyJobs for the same five
        /// original types. The generated copy-all jobs are inserted after the dirty copies and
        /// before the FtpCommand jobs, so FTP commands still come last.
        /// </summary>
        public static PublishFileOperationJobInfoCollection GetPredefinedAllNonPageCopyJobs(VersioningVersion versioningVersion)
        {
            using (var pubFOM = new PublishFileOperationManager(Host.Current.WebProject, versioningVersion))
            {
                var result = new PublishFileOperationJobInfoCollection();
                result.AddRange(pubFOM.GetAllDirtyJobs(PublishFileOperationType.Delete,
                                                       FileOperationOriginalType.
                                                           PlainFileOperation,
                                                       FileOperationOriginalType.
                                                           FileAsset,
                                                       FileOperationOriginalType.
                                                           FolderAsset,
                                                       FileOperationOriginalType.
                                                           ImageAsset, FileOperationOriginalType.Template));
                result.AddRange(pubFOM.GetAllDirtyJobs(PublishFileOperationType.Copy,
                                                       FileOperationOriginalType.
                                                           PlainFileOperation,
                                                       FileOperationOriginalType.
                                                           FileAsset,
                                                       FileOperationOriginalType.
                                                           FolderAsset,
                                                       FileOperationOriginalType.
                                                           ImageAsset, FileOperationOriginalType.Template));
                result.AddRange(pubFOM.GenerateTodoJobCopyAll(FileOperationOriginalType.
                                                                  PlainFileOperation,
                                                              FileOperationOriginalType.
                                                                  FileAsset,
                                                              FileOperationOriginalType.
                                                                  FolderAsset,
                                                              FileOperationOriginalType.
                                                                  ImageAsset,
                                                              FileOperationOriginalType.Template));
                result.AddRange(pubFOM.GetAllDirtyJobs(PublishFileOperationType.FtpCommand,
                                                       FileOperationOriginalType.
                                                           PlainFileOperation,
                                                       FileOperationOriginalType.
                                                           FileAsset,
                                                       FileOperationOriginalType.
                                                           FolderAsset,
                                                       FileOperationOriginalType.
                                                           ImageAsset, FileOperationOriginalType.Template));

                return result;
            }
        }

        /// <summary>
        /// Only the version is stored here. Both job lists start null and unset, and the two
        /// processing flags and TreatWarningsAsErrors start true through their field initializers.
        /// </summary>
        public PublishEngineParameterInfo(VersioningVersion versioningVersion)
        {
            _versioningVersion = versioningVersion;
        }

        /// <summary>
        /// Read-only: the version is fixed at construction and cannot be changed afterwards.
        /// </summary>
        public VersioningVersion VersioningVersion
        {
            get { return _versioningVersion; }
        }

        public PublishFileOperationJobInfoCollection PageJobsToCopy
        {
            // ReSharper disable ConditionIsAlwaysTrueOrFalse
            get
            {
                // Reading creates and keeps an empty collection but does not set
                // _everSetPageJobsToCopy. A list that was only read therefore still reports as
                // never set.
                if (_pageJobsToCopy == null)
                {
                    _pageJobsToCopy = new PublishFileOperationJobInfoCollection();
                }

                return _pageJobsToCopy;
            }
            set
            {
                // Set before the collection is built, and set even when the assigned collection is
                // empty. That is what lets an explicit empty list differ from an untouched one.
                _everSetPageJobsToCopy = true;
                // The getter afterwards returns this new instance, not the object that was passed
                // in.
                _pageJobsToCopy = new PublishFileOperationJobInfoCollection(value);
            }
        }

        public PublishFileOperationJobInfoCollection NonPageJobsToCopy
        {
            get
            {
                // Same lazy creation as for page jobs: reading alone leaves
                // EverSetNonPageJobsToCopy false.
                if (_nonPageJobsToCopy == null)
                {
                    _nonPageJobsToCopy = new PublishFileOperationJobInfoCollection();
                }

                return _nonPageJobsToCopy;
            }
            set
            {
                // Marks the non-page list as explicitly chosen, even if it is empty.
                _everSetNonPageJobsToCopy = true;
                // As with PageJobsToCopy, later reads return the newly constructed collection
                // rather than the passed-in object.
                _nonPageJobsToCopy = new PublishFileOperationJobInfoCollection(value);
            }
            // ReSharper restore ConditionIsAlwaysTrueOrFalse
        }


        // #1083/#2 and #1389/#5: when _pageJobToCopy is null does not really mean "copy all pages"
        public bool EverSetPageJobsToCopy
        {
            // Example: a caller that assigns an empty list gets true here and an empty
            // PageJobsToCopy. A caller that never assigns gets false and, after a read, also an
            // empty list. Only this flag separates the two cases.
            get { return _everSetPageJobsToCopy; }
        }

        /// <summary>
        /// Works the same way for the non-page list: it is true only after the NonPageJobsToCopy
        /// setter has run at least once.
        /// </summary>
        public bool EverSetNonPageJobsToCopy
        {
            get { return _everSetNonPageJobsToCopy; }
        }

        /// <summary>
        /// Both processing switches default to on, so a fresh instance processes copy and non-copy
        /// jobs until a caller turns one off.
        /// </summary>
        bool _wantProcessNonCopyJobs = true;
        bool _wantProcessCopyJobs = true;

        bool _treatWarningsAsErrors = true; // #1376: default is true!

        /// <summary>
        /// Plain read-write switch with no validation. It is independent of WantProcessCopyJobs, so
        /// both may be false at once.
        /// </summary>
        public bool WantProcessNonCopyJobs
        {
            get { return _wantProcessNonCopyJobs; }
            set { _wantProcessNonCopyJobs = value; }
        }

        /// <summary>
        /// Plain read-write switch. It does not look at or clear the job lists; it only records the
        /// caller's choice.
        /// </summary>
        public bool WantProcessCopyJobs
        {
            get { return _wantProcessCopyJobs; }
            set { _wantProcessCopyJobs = value; }
        }

        /// <summary>
        /// Plain read-write accessor over _treatWarningsAsErrors, with no side effects on the other
        /// settings.
        /// </summary>
        public bool TreatWarningsAsErrors
        {
            get { return _treatWarningsAsErrors; }
            set { _treatWarningsAsErrors = value; }
        }
    }
}
