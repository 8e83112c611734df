using System;

namespace TordaLor.ClientRuntime
  {
  /// <summary>
  /// WantCancel calls the delegate on every read, so returning true stops the upload at the next
  /// check. A null delegate is rejected here.
  /// </summary>
  public class ClientProgressNotifyWrapper : IClientProgressNotify
    {
    private readonly ClientProgressNotify _handler;

    /// <summary>
    /// Ein ClientProgressNotifyWrapper ist eine Klasse, die Delegate als IClientProgressNotify Instanz 
    /// bereitstellt.
    /// </summary>
    /// <param name="handler">Die <see cref="ClientProgressNotify"/> Instanz.</param>
    public ClientProgressNotifyWrapper(ClientProgressNotify handler)
      {
      if (handler == null)
        {
        throw new ArgumentNullException("handler");
        }
      _handler = handler;
      }

    bool IClientProgressNotify.WantCancel
      {
      get
        {
        return _handler();
        }
      }
    }
  }
