/*
 * Adds one extension that reports whether server requirements can be checked for a publishing
 * server's protocol.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;

public static class WebPublishingServerExtensions
{
    /// <summary>
    /// Returns, whether the server requirements can be checked for the server's publishing protocol
    /// </summary>
    public static bool CanCheckServerRequirements(
        this WebPublishingServer wps
    )
    {
        // A null server makes the nullable protocol null, which the { } pattern does not match, so
        // the result is false. ProducerHosting and any other value also give false.
        bool result =
            wps?
                .WebPublishingProtocol switch
            {
                { } wppt
                    when
                    wppt ==
                    WebPublishingProtocolType
                        .Ftp ||
                         wppt ==
                         WebPublishingProtocolType
                             .Ftpssl ||
                         wppt ==
                         WebPublishingProtocolType
                             .Sftp ||
                         wppt ==
                         WebPublishingProtocolType
                             .FileCopy
                => true,

                _ => false
            };

        return result;
    }
}
