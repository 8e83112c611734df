/*
 * Maps rows of the PreparedImages table: an image OID with content and working copy URLs, raw file
 * name, language code, description and alt text.
 */
using SQLite;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Prepared;

[Table ( "PreparedImages" )]
public sealed class ShopPreparedImageModel {

  #region P U B L I C

  [PrimaryKey]
  [AutoIncrement]
  public int? Id { get; set; }

  public string? ImageOid { get; set; }

  public string? Unique { get; set; }

  public string? RelativeUrlContentCopy { get; set; }

  public string? RelativeUrlWorkingCopy { get; set; }

  public string? RawContentFileName { get; set; }

  /// <summary>
  /// NOCASE makes SQLite ignore case here, so "DE" and "de" match in queries.
  /// </summary>
  [Collation ( "NOCASE" )]
  public string? LanguageCode { get; set; }

  public string? Description { get; set; }

  public string? AltText { get; set; }

  #endregion
}
