namespace NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.Versioning
{
	/// <summary>
	/// Indicates a piece of information can only have one actual version identifiable by its id.
	/// </summary>	
	public interface IVersioningEnabledItem
	{
		/// <summary>
		/// Gets whether an empty instance was presented, e.g. when lots of other methods return null.
		/// </summary>
		bool IsEmpty { get; }
		
		/// <summary>
		/// Gets the id of the meta information.
		/// </summary>
		int ID { get; }
		
		/// <summary>
		/// Gets or sets the id of the currently selected version information.
		/// </summary>
		int VersionCurrentID { get; set; }

        /// <summary>
        /// Gets the id of the latest version information.
        /// </summary>
        int VersionLatestID { get; }
		
		/// <summary>
		/// Gets the information about the versioning of this item.
		/// </summary>
		WebVersionInformation VersionInfo { get; }
		
		/// <summary>
		/// Gets the very latest information about the versioning.
		/// </summary>
		WebVersionInformation VersionInfoLatest { get; }
		
		/// <summary>
		/// Retrieves a collection of all available versions available for this instance.
		/// </summary>
		/// <returns>A collection of available versions.</returns>
		WebVersionInformationCollection GetVersions();
	}
}
