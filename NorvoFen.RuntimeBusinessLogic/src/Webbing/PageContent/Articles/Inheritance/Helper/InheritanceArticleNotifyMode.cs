namespace NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Articles.Inheritance.Helper;


/// <summary>
/// Overview structure "Where are what events Raised (red) or called (blue)"
/// </summary>
public enum InheritanceArticleNotifyMode
{
    /// <summary>
    /// Before Store Existing.
    /// </summary>
    BeforeStoreExisting,

    /// <summary>
    /// After Store New.
    /// </summary>
    AfterStoreNew,

    /// <summary>
    /// After Store Existing.
    /// </summary>
    AfterStoreExisting,

    /// <summary>
    /// After Delete.
    /// </summary>
    AfterDelete
}
