using System;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.Versioning
{
	/// <summary>
	/// Describes the type of objects that are stored in a versioning enabled way.
	/// </summary>
	public enum AssociatedVersionType
	{
		/// <summary>
		/// Type is undecided.
		/// </summary>
		[LocalizableDescription("Str_Description_Unknown", typeof(Resources))]
		Unknown = 0,
		
		/// <summary>
		/// Versions are associated with a file asset.
		/// </summary>
		[LocalizableDescription("Str_Description_FileAsset", typeof(Resources))]
		FileAsset = 1,
		
		/// <summary>
		/// Versions are associated with an image asset.
		/// </summary>
		[LocalizableDescription("Str_Description_ImageAsset", typeof(Resources))]
		ImageAsset = 2,
		
		/// <summary>
		/// Versions are associated with an article.
		/// </summary>
		[LocalizableDescription("Str_Description_Article", typeof(Resources))]
		Article = 3,
        
        /// <summary>
        /// Versions are associated with a database entry.
        /// </summary>
        [LocalizableDescription("Str_Description_Database", typeof(Resources))]
        Database = 4,

        /// <summary>
        /// Versions are associated with an unversioned asset.
        /// </summary>
        [LocalizableDescription("Str_Description_UnversionedAsset", typeof(Resources))]
        UnversionedAsset = 5,
	}
}
