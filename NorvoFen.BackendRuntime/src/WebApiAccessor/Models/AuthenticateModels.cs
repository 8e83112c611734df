/*
 * Carries login credentials, the token and expiry returned for them, and the connection settings
 * that WidgetsRestApiManager passes to its base class.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Net;

namespace NorvoFen.BackendRuntime.WebApiAccessor.Models;

public sealed class AuthenticateRequestApiModel
{
  /// <summary>
  /// DataAnnotations validation with Required rejects null, empty and whitespace-only strings.
  /// </summary>
  [Required]
  public string UserName { get; set; }

  [Required]
  public string Password { get; set; }
}

public sealed class AuthenticateResponseApiModel
{
  public string Token { get; set; }
  public DateTime Expiration { get; set; }
}

[Serializable]
public sealed class ServerInformation
{
  public string BaseUrl { get; set; }
  public string EMail { get; set; }
  public string ApiKey { get; set; }

  public IWebProxy Proxy { get; set; }

  public int RequestTimeoutSeconds { get; set; }
  public ICredentials Credentials { get; set; }

  public ISimpleLoggingSink LoggingSink { get; set; }
}
