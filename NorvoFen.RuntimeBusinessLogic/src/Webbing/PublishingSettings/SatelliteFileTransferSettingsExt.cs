/*
 * Holds a project's satellite file transfer publishing settings and moves them to and from XML.
 * The settings are two API keys, the Expect100Continue and DidCreateServerPackage flags, and an
 * optional web proxy. Load reads child nodes by name and Store writes elements with the same
 * names, so both must change together when a setting is added. Clone makes a new instance for the
 * same project and copies the settings through CopyFrom.
 */
#region using

using System.Diagnostics.CodeAnalysis;
using System.Net;
using NorvoFen.RuntimeBase.Http; 
using System.Xml;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools.Text;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Webbing.PublishingSettings;

[SuppressMessage("ReSharper", "UnusedAutoPropertyAccessor.Global")]
public class SatelliteFileTransferSettingsExt : ICloneable
{
    #region Fields

    /// <summary>
    /// The project is only handed on to clones; no other member here reads it.
    /// </summary>
    private readonly WebProject webProject;

    #endregion

    #region Constructors and Destructors

    public SatelliteFileTransferSettingsExt(WebProject project)
    {
        webProject = project;
        // A new instance starts with Expect100Continue true, and Load also passes true as the
        // default for its node.
        Expect100Continue = true;
    }

    #endregion

    #region Properties

    /// <summary>
    /// The private setter means the proxy changes only through Load, SetProxySettings or CopyFrom.
    /// </summary>
    public IWebProxy? WebProxy { get; private set; }

    public bool Expect100Continue { get; set; }

    public bool DidCreateServerPackage { get; set; }

    public string ApiKey1 { get; set; }

    public string ApiKey2 { get; set; }

    #endregion

    #region Public Methods
    /// <summary>
    /// The clone shares the same WebProject and the same proxy object, because CopyFrom assigns
    /// references.
    /// </summary>
    public object Clone()
    {
        var clone = new SatelliteFileTransferSettingsExt(webProject);
        clone.CopyFrom(this);

        return clone;
    }

    public void Load(XmlNode node)
    {
        LogCentral.SafeLogInfo(
            $"[HC {GetHashCode()}]. Loading PhpFileTransferSettingsExt for publishing server.");

        XmlHelper.ReadNode(out bool expect100Continue, node.SelectSingleNode("expect100Continue"), true);
        Expect100Continue = expect100Continue;

        XmlHelper.ReadNode(out bool didCreateServerPackage, node.SelectSingleNode("didCreateServerPackage"), true);
        DidCreateServerPackage = didCreateServerPackage;

        XmlHelper.ReadNode(out string? apiKey1, node.SelectSingleNode("apiKey1"), string.Empty);
        ApiKey1 = apiKey1;

        XmlHelper.ReadNode(out string? apiKey2, node.SelectSingleNode("apiKey2"), string.Empty);
        ApiKey2 = apiKey2;

        // The proxy is stored as a serialized string. An exception while deserializing, or a
        // result of another type, leaves WebProxy null instead of failing the load.
        XmlHelper.ReadNode(out string? webProxyStr, node.SelectSingleNode("webProxy"));
        WebProxySerializator? webProxySer;
        try { webProxySer = StringHelper.DeserializeFromString(webProxyStr) as WebProxySerializator; }
        catch (Exception) { webProxySer = null; }
        WebProxy = webProxySer?.WebProxy;

        LogCentral.SafeLogInfo($"[HC {GetHashCode()}]. Finished loading PhpFileTransferSettingsExt.");
    }

    /// <summary>
    /// Store appends new child elements without removing existing ones, so calling it twice on one
    /// element writes each setting twice.
    /// </summary>
    public void Store(XmlElement element)
    {
        LogCentral.SafeLogInfo(
            $"[HC {GetHashCode()}]. Storing PhpFileTransferSettingsExt for current publishing server.");

        var doc = element.OwnerDocument;

        // With no owner document nothing is written, but both log lines still run.
        if (doc != null)
        {
            {
                var expect100ContinueElem = doc.CreateElement("expect100Continue");
                element.AppendChild(expect100ContinueElem);
                expect100ContinueElem.InnerText = Expect100Continue.ToString();
            }

            {
                var didUploadClientPackageElem = doc.CreateElement("didCreateServerPackage");
                element.AppendChild(didUploadClientPackageElem);
                didUploadClientPackageElem.InnerText = DidCreateServerPackage.ToString();
            }

            {
                var apiKey1Elem = doc.CreateElement("apiKey1");
                element.AppendChild(apiKey1Elem);
                apiKey1Elem.InnerText = ApiKey1;
            }

            {
                var apiKey2Elem = doc.CreateElement("apiKey2");
                element.AppendChild(apiKey2Elem);
                apiKey2Elem.InnerText = ApiKey2;
            }

            {
                var webProxyElem = doc.CreateElement("webProxy");
                element.AppendChild(webProxyElem);
                // The as cast gives null when the proxy is not a System.Net.WebProxy, so any other
                // IWebProxy is serialized as a null proxy.
                var webProxySer = new WebProxySerializator(WebProxy as WebProxy);
                webProxyElem.InnerText = StringHelper.SerializeToString(webProxySer);
            }
        }

        LogCentral.SafeLogInfo($"[HC {GetHashCode()}]. Finished storing PhpFileTransferSettingsExt.");
    }

    /// <summary>
    /// Null clears the proxy, and the change reaches XML only on the next Store.
    /// </summary>
    public void SetProxySettings(IWebProxy? webProxy)
    {
        WebProxy = webProxy;
    }
    #endregion

    #region Methods

    /// <summary>
    /// Copies all five settings. The project is not copied, because the clone got it from its
    /// constructor.
    /// </summary>
    private void CopyFrom(SatelliteFileTransferSettingsExt source)
    {
        ApiKey1 = source.ApiKey1;
        ApiKey2 = source.ApiKey2;
        WebProxy = source.WebProxy;
        Expect100Continue = source.Expect100Continue;
        DidCreateServerPackage = source.DidCreateServerPackage;
    }

    #endregion
}
