/*
 * Contract for items that keep versions: an id, the current and latest version ids with their
 * information, the selected VersioningVersion, and the list of all versions.
 */
using NorvoFen.RuntimeBusinessLogic.Code.Webbing;
using NorvoFen.RuntimeBase.Code.Localization;
using NorvoFen.RuntimeBase.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Properties;
using Resources = NorvoFen.RuntimeBusinessLogic.Properties.Resources;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning
{
    public interface IVersioningEnabledItem
    {
        bool IsEmpty { get; }

        int ID { get; }

        /// <summary>
        /// The only settable member, so callers can change which version is current while the
        /// latest version id stays read-only.
        /// </summary>
        int VersionCurrentID { get; set; }
        int VersionLatestID { get; }

        WebVersionInformation VersionInfo { get; }
        WebVersionInformation VersionInfoLatest { get; }
        VersioningVersion VersioningVersion { get; }

        WebVersionInformationCollection GetVersions();
    }
}
