namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.Primary;

/// <summary>
///   This model enriches settings model with simple mode data.
/// </summary>
public sealed class ShopEnrichedSettingsModel {

  #region P U B L I C

  public ShopSettingsModel? CoreModel { get; set; }

  public bool IsSimpleShopMode { get; set; }

  /// <summary>
  /// Legal entity used when the shop runs in simple mode.
  /// </summary>
  public ShopLegalEntityModel? SimpleModeLegalEntity { get; set; }

  #endregion
}
