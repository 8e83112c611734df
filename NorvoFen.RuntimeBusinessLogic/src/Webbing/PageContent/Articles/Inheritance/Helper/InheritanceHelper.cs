namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Inheritance.Helper;


/// <summary>
/// Overview structure "Where are what events Raised (red) or called (blue)"
/// </summary>
public enum InheritanceProjectFolderNotifyMode
{
    /// <summary>
    /// Before Store Existing.
    /// </summary>
    BeforeStoreExisting,

    /// <summary>
    /// After Store Existing.
    /// </summary>
    AfterStoreExisting
}

/// <summary>
/// Overview structure "Where are what events Raised (red) or called (blue)"
/// </summary>
public enum InheritancePageNotifyMode
{
    /// <summary>
    /// Before Store New.
    /// </summary>
    BeforeStoreNew,

    /// <summary>
    /// Before Store Existing.
    /// </summary>
    BeforeStoreExisting,

    /// <summary>
    /// After Store Existing.
    /// </summary>
    AfterStoreExisting,

    /// <summary>
    /// After Store New.
    /// </summary>
    AfterStoreNew
}
