namespace NorvoFen.RuntimeBusinessLogic.Shop.Rendering;

/// <summary>
/// Backend-Einstellungen von Shoppingkarten, wie sie in der .json-Datei stehen.
/// </summary>
public sealed class ShopBackendSettings
{
    /// <summary>
    /// Versionsnummer.
    /// </summary>
    public Version? Version { get; set; }

    /// <summary>
    /// Gibt den Ordner der Server-Datendateien an, relativ zum Wurzelordner des Shops.
    /// </summary>
    public string? ServerDataFolder { get; set; }

    /// <summary>
    /// Gibt den Ordner der Server-Codedateien an, relativ zum Wurzelordner des Shops.
    /// </summary>
    public string? ServerCodeFolder { get; set; }

    /// <summary>
    /// Gibt den Dateinamen der Server-Konfiguration an, relativ zum Codeordner des Shops.
    /// </summary>
    public string? ServerConfigurationFileName { get; set; }

    /// <summary>
    /// Gibt den Dateinamen der lokalen Server-Datenbank an, relativ zum Codeordner des Shops.
    /// </summary>
    public string? ServerLocalDatabaseName { get; set; }

    /// <summary>
    /// Gibt den Dateinamen der Server-Datenbank an, relativ zum Codeordner des Shops.
    /// </summary>
    public string? ServerWebDatabaseName { get; set; }
}
