/*
 * Supplies a preview web server's base URLs: internal and external preview roots, file-fetch and
 * inline-editing endpoints, and a separate internal and external pair for Apache.
 */
namespace NorvoFen.RuntimeBusinessLogic.Preview;

public interface IPreviewOutputWebServerEnvironment
{
    string InternalPreviewBaseFullAbsoluteUrl { get; }
    string ExternalPreviewBaseFullAbsoluteUrl { get; }
    string ExternalPreviewBaseFullRootAbsoluteUrl { get; }
    string PreviewWebServerGetFileUrl { get; }
    string PreviewWebServerInlineEditingBaseUrl { get; }

    string ApacheInternalPreviewBaseFullAbsoluteUrl { get; }
    string ApacheExternalPreviewBaseFullAbsoluteUrl { get; }
}
