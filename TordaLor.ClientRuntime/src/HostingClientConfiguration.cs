using System;
using System.Net;

namespace TordaLor.ClientRuntime
	{
  #region HostingClientConfiguration

  /// <summary>
  /// Settings read by HostingClientEngine each time it builds a request.
  /// </summary>
  public class HostingClientConfiguration
    {
    public HostingClientConfiguration()
      {
      // When false, the engine turns the header off process-wide; true never turns it back on.
      Expect100Continue = true;
      }


    public string ApiKey { get; set; }
    public string ProducerUserEMailAddress { get; set; }
    public string ProducerUserPassword { get; set; }

    public bool Expect100Continue { get; set; }

    /// <summary>
    /// The proxy to use for http calls.
    /// </summary>
    /// <example>
    /// <code>
    /// WebProxy myProxy = new WebProxy();
    /// myProxy.Address = new Uri("http://mywebproxy:80");
    /// myProxy.Credentials = new NetworkCredential("MyUserName", "MyPassword", "MyDomain");
    /// </code>
    /// </example>
    public IWebProxy Proxy { get; set; }
    public Uri ServerWebServiceUri { get; set; }
    /// <summary>
    /// Used for cancel checks when SendFiles gets no notifier.
    /// </summary>
    public IClientProgressNotify ProgressNotify { get; set; }

    /// <summary>
    /// 48 KB = 49152 bytes. It is the divisor and the buffer size for uploads, so it must be
    /// positive.
    /// </summary>
    private int _chunkSizeBytes = 1024*48;
    public int ChunkSizeBytes
      {
      get { return _chunkSizeBytes; }
      set { _chunkSizeBytes = value; }
      }

    private TimeSpan _chunkDelay = new TimeSpan(0, 0, 1);
    public TimeSpan ChunkDelay
      {
      get { return _chunkDelay; }
      set { _chunkDelay = value; }
      }
    }

  #endregion
  }
