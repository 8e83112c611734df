/*
 * Two dirty item kinds for the shop: local database and server backend.
 */
using NorvoFen.RuntimeBase.Logging;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Persistance;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Rendering;

public enum ShopDirtyItem
{
    LocalDatabase,
    ShopServerBackend,
}
