namespace NorvoFen.RuntimeBusinessLogic.Webbing.UrlRewriting;

using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Properties;

/// <summary>
/// Url rewriting server type.
/// </summary>
public enum UrlRewritingServerType
{
    /// <summary>
    /// Apache.
    /// </summary>
    [LocalizableDescription(nameof(Resources.SR_UrlRewritingServerType_Apache), typeof(Resources))]
    Apache,

    /// <summary>
    /// Microsoft Iis.
    /// </summary>
    [LocalizableDescription(nameof(Resources.SR_UrlRewritingServerType_MicrosoftIis), typeof(Resources))]
    MicrosoftIis
}
