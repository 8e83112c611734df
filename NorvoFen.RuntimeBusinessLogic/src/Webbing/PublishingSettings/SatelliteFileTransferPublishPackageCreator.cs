/*
 * Builds a server-side package for the satellite file transfer protocol and returns the folder it
 * was written to. The constructor only stores the publishing server, the address holder, two API
 * keys and the folder environment. Create asks a config factory for the configured publishing
 * engine and casts it to the satellite engine. It then passes the engine the boilerplate
 * server-files folder and the keys.
 */
#region using

using NorvoFen.RuntimeBusinessLogic.Publishing;
using NorvoFen.RuntimeBusinessLogic.Publishing.Testing;
using NorvoFen.RuntimeBusinessLogic.FolderStorages;
using Ralvenor.VoyagerLibrary.Tools.Text;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;

public sealed class SatelliteFileTransferPublishPackageCreator
{
    #region Fields

    private readonly WebPublishingServer publishingServer;
    private readonly IWwwAddressHolder wwwAddressHolder;
    private readonly string apiKey1;
    private readonly string apiKey2;
    private readonly IGlobalFolderEnvironment environment;

    #endregion

    #region Constructors and Destructors

    public SatelliteFileTransferPublishPackageCreator(
        WebPublishingServer publishingServer,
        IWwwAddressHolder wwwAddressHolder,
        string apiKey1,
        string apiKey2,
        IGlobalFolderEnvironment environment)
    {
        this.publishingServer = publishingServer;
        this.wwwAddressHolder = wwwAddressHolder;
        this.apiKey1 = apiKey1;
        this.apiKey2 = apiKey2;
        this.environment = environment;
    }

    #endregion

    #region Public Methods

    public DirectoryInfo Create()
    {
        PublishingEngineConfigFactory factory = new(this.publishingServer, this.wwwAddressHolder, null);

        // This is a direct cast, so an engine of any other type throws InvalidCastException before
        // any package is created.
        var engine =
            (SyvaZa.Runtime.Protocols.SatelliteFileTransferProtocol.SatelliteFileTransferEngine)
            factory.GetConfiguredPublishingEngine();
        // The using block disposes the engine when Create returns, and also when
        // CreatePublishPackage throws.
        using (engine)
        {
            var location = engine.CreatePublishPackage(
                new SyvaZa.Runtime.Protocols.SatelliteFileTransferProtocol.
                    SatelliteFileTransferPublishPackageCreationInformation
                {
                    ServerFilesBaseFolderPath = this.environment.FolderStorageManager.
                        BoilerplateSatelliteFileTransferServerFilesFolder.FullName,
                    ApiKey1 = this.apiKey1,
                    ApiKey2 = this.apiKey2,
                });

            // Only the folder path of the returned location is kept, and the caller gets a new
            // DirectoryInfo for it.
            return new DirectoryInfo(location.FolderPath);
        }
    }

    #endregion
}
