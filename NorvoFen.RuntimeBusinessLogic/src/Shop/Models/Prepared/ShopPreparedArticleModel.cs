/*
 * Maps rows of the PreparedArticles table, pairing an article OID with a relative URL; SQLite
 * assigns Id on insert.
 */
using SQLite;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Prepared;

[Table ( "PreparedArticles" )]
public sealed class ShopPreparedArticleModel {

  #region P U B L I C

  [PrimaryKey]
  [AutoIncrement]
  public int? Id { get; set; }

  public string? ArticleOid { get; set; }

  public string? RelativeUrl { get; set; }

  #endregion
}
