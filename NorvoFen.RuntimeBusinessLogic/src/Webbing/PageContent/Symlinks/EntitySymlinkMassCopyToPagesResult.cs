namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Symlinks;

/// <summary>
/// Result item of not copied pages when using <see cref="EntitySymlinkCopyController.MassCopyToPages"/>.
/// </summary>
public sealed class EntitySymlinkMassCopyToPagesNotCopiedResultItem
{
	/// <summary>
	/// The page ID where the copy didn't happen.
	/// </summary>
	public int PageID
	{
		get;
		set;
	}

	/// <summary>
	/// The name of the page where the copy didn't happen.
	/// </summary>
	public string? PageName
	{
		get;
		set;
	}
}

/// <summary>
/// Result for action <see cref="EntitySymlinkCopyController.MassCopyToPages"/>.
/// </summary>
public sealed class EntitySymlinkMassCopyToPagesResult
{
	/// <summary>
	/// Count of successful added.
	/// </summary>
	public int AddedCount
	{
		// Starts at 0 on a new instance.
		get;
		set;
	}

	/// <summary>
	/// Infos that something happened - don't copy.
	/// </summary>
	public EntitySymlinkMassCopyToPagesNotCopiedResultItem[] NotCopiedInfos
	{
		// Has no initializer, so it stays null until the producing controller sets it.
		get;
		set;
	}
}
