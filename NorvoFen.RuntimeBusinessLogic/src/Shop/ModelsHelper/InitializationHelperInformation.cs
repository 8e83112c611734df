using NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

namespace NorvoFen.RuntimeBusinessLogic.Shop.ModelsHelper;

/// <summary>
///     Informations about existing instances for now selected legal entity.
/// </summary>
public sealed class InitializationHelperInformation
{
    /// <summary>
    ///     Gets or sets default legal entity.
    /// </summary>
    public ShopLegalEntityModel DefaultLegalEntity { get; set; }

    /// <summary>
    ///     Gets or sets article count.
    /// </summary>
    public int ArticleCount { get; set; }

    /// <summary>
    ///     Gets or sets next article number for generic articles (where a suffix is necessary) ordinal. Numbers will be added.
    /// </summary>
    public int NextArticleNumberOrdinal { get; set; }
}
