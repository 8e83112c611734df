namespace NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.Versioning
{
    using System.Runtime.InteropServices;

	/// <summary>
    /// Distinguishes items in a versioning enabled repository or container.
    /// </summary>
    [ComVisible(true)]
    public enum VersioningVersion
    {
        /// <summary>
        /// Not yet known.
        /// </summary>
        UnknownVersion,

        /// <summary>
        /// The current version.
        /// </summary>
        CurrentVersion,

        /// <summary>
        /// The latest version.
        /// </summary>
        LatestVersion,

        /// <summary>
        /// A logically discrete version identified by its own id.
        /// </summary>
        DiscreteVersion,

        /// <summary>
        /// You want to retrieve all available versions.
        /// </summary>
        AllVersions
    }
}
