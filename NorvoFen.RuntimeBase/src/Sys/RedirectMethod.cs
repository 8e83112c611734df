namespace NorvoFen.RuntimeBase.Sys;

/// <summary>
/// Temporary is the zero value, so an unset field means a 302 redirect.
/// </summary>
public enum RedirectMethod
{
    /// <summary>Redirect with HTTP status code 302 (this method only should be used if the resource has been temporary moved to a new location separate from the permanent address)</summary>
    Temporary,

    /// <summary>Redirect with HTTP status code 301 (this method should always be used for redirection, unless you have a very special case to use the Temporary method)</summary>
    Permanent
}
