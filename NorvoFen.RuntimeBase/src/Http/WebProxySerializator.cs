using System.Net;

namespace NorvoFen.RuntimeBase.Http;

/// <summary>
/// A proxy setting in a form that can be serialized (publishing settings keep it as a string):
/// the address, the bypass rules and the credentials of a <see cref="System.Net.WebProxy"/>.
/// </summary>
[Serializable]
public class WebProxySerializator
{
    private readonly string? _address;
    private readonly bool _bypassProxyOnLocal;
    private readonly string[] _bypassList;
    private readonly bool _useDefaultCredentials;
    private readonly string? _userName;
    private readonly string? _password;
    private readonly string? _domain;

    public WebProxySerializator(WebProxy? webProxy)
    {
        _address = webProxy?.Address?.ToString();
        _bypassProxyOnLocal = webProxy?.BypassProxyOnLocal ?? false;
        _bypassList = webProxy?.BypassList ?? [];
        _useDefaultCredentials = webProxy?.UseDefaultCredentials ?? false;
        if (webProxy?.Credentials is NetworkCredential credential)
        {
            _userName = credential.UserName;
            _password = credential.Password;
            _domain = credential.Domain;
        }
    }

    /// <summary>
    /// A new proxy with the stored setting; null when none was stored.
    /// </summary>
    public WebProxy? WebProxy
    {
        get
        {
            if (string.IsNullOrEmpty(_address))
                return null;

            var proxy = new WebProxy(_address, _bypassProxyOnLocal, _bypassList);
            if (_useDefaultCredentials)
                proxy.UseDefaultCredentials = true;
            else if (_userName != null)
                proxy.Credentials = new NetworkCredential(_userName, _password, _domain);
            return proxy;
        }
    }
}
