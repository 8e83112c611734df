/*
 * Maps rows of the PreparedTexts table, holding one value for each key and language code.
 */
using SQLite;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Prepared;

[Table ( "PreparedTexts" )]
public sealed class ShopPreparedTextModel {

  #region P U B L I C

  [PrimaryKey]
  [AutoIncrement]
  public int? Id { get; set; }

  public string? Key { get; set; }

  /// <summary>
  /// There is no NOCASE collation here, so SQLite compares these codes case-sensitively.
  /// </summary>
  public string? LanguageCode { get; set; }

  public string? Value { get; set; }

  #endregion
}
