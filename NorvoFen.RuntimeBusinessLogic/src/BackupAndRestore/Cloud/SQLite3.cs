using System;

namespace NorvoFen.RuntimeBusinessLogic.BackupAndRestore.Cloud
{
#pragma warning disable 1591 // XML Doc Comments

	/// <summary>
	/// Flags controlling the behavior of table creation.
	/// </summary>
	[Flags]
	public enum CreateFlags
	{
		/// <summary>
		/// Use the default creation options.
		/// </summary>
		None					= 0x000,
		/// <summary>
		/// Create a primary key index for a property called 'Id' (case-insensitive).
		/// This avoids the need for the [PrimaryKey] attribute.
		/// </summary>
		ImplicitPK				= 0x001,
		/// <summary>
		/// Create indices for properties ending in 'Id' (case-insensitive).
		/// </summary>
		ImplicitIndex			= 0x002,
		/// <summary>
		/// Create a primary key for a property called 'Id' and
		/// create an indices for properties ending in 'Id' (case-insensitive).
		/// </summary>
		AllImplicit				= 0x003,
		/// <summary>
		/// Force the primary key property to be auto incrementing.
		/// This avoids the need for the [AutoIncrement] attribute.
		/// The primary key property on the class should have type int or long.
		/// </summary>
		AutoIncPK				= 0x004,
	}

	/// <summary>
	/// Flags controlling how the connection should be opened.
	/// </summary>
	[Flags]
	public enum SQLiteOpenFlags
	{
		/// <summary>
		/// Open the database for reading only.
		/// </summary>
		ReadOnly = 1,
		/// <summary>
		/// Open the database for reading and writing.
		/// </summary>
		ReadWrite = 2,
		/// <summary>
		/// When opening, create the database if it doesn't exist.
		/// </summary>
		Create = 4,
		/// <summary>
		/// Open the database without the global SQLite lock.
		/// </summary>
		NoMutex = 0x8000,
		/// <summary>
		/// Enable the global SQLite lock (default)
		/// </summary>
		FullMutex = 0x10000,
		/// <summary>
		/// Enables multi-threaded access to the database.
		/// This means the database can be accessed simultaneously by multiple threads
		/// though not by the same connection.
		/// </summary>
		SharedCache = 0x00020000,
		/// <summary>
		/// Enables private cached access to the database.
		/// </summary>
		PrivateCache = 0x00040000,
		/// <summary>
		/// The database is opened with complete protection, which is the highest level.
		/// </summary>
		ProtectionComplete = 0x00100000,
		/// <summary>
		/// The database is opened with protection unless the database file has been opened.
		/// </summary>
		ProtectionCompleteUnlessOpen = 0x00200000,
		/// <summary>
		/// The database is opened with complete protection which requires user authentication.
		/// </summary>
		ProtectionCompleteUntilFirstUserAuthentication = 0x00300000,
		/// <summary>
		/// The database has no special protection, which is the weakest level of protection.
		/// </summary>
		ProtectionNone = 0x00400000
	}
}
