/*
 * Stores one translated value of a text entry in the TextLanguages table. TextId ties it to the
 * parent ShopTextModel, whose cascading Languages list saves and deletes these rows.
 */
using System.Diagnostics;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

/// <summary>
/// Translation of a text key for one language code.
/// </summary>
[Table ( "TextLanguages" )]
[DebuggerDisplay ( "ID = {Id}, language = {LanguageCode}, value = {Value}" )]
public sealed class ShopTextLanguageModel {

  #region P U B L I C

  [PrimaryKey]
  [AutoIncrement]
  public int? Id { get; set; }

  [ForeignKey ( typeof ( ShopTextModel ) )]
  public int TextId { get; set; }

  [ManyToOne]
  public ShopTextModel? Text { get; set; }

  /// <summary>
  /// NOCASE collation lets language codes match in any letter case.
  /// </summary>
  [Collation ( "NOCASE" )]
  public string? LanguageCode { get; set; }

  public string? Value { get; set; }

  #endregion
}
