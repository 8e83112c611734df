/*
 * Professional flavour of folder storage: per-user storage resolves to the installation root, the
 * title comes from the runtime base configuration, and first-start operations are always switched
 * off.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.FolderStorages {
    using System.IO;
    using NorvoFen.RuntimeBase.Code;

    internal sealed class ProfessionalVersionFolderStorageImplementation : FolderStorageImplementationBase {
        public ProfessionalVersionFolderStorageImplementation(FolderStorageManager owner) : base(owner) {
        }

        public override DirectoryInfo CurrentUserStorageBaseFolderPath {
            // Returns the base class's RootInstallationFolder, so users share the installation
            // folder rather than getting a separate per-user location.
            get { return RootInstallationFolder; }
        }

        protected override string ApplicationTitle {
            get { return RuntimeBaseConfiguration.ApplicationTitle; }
        }

        public override bool PerformFirstStartOperations {
            get { return false; }
        }
    }
}
