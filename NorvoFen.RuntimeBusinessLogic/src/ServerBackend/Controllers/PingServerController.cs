/*
 * Sends a ping action with name/value pairs to the server backend and maps the reply back into the
 * caller's model. The constructor falls back to the given context when the shared caller
 * information has no project. Each Ping then builds a remote request that carries a fresh thread
 * id, the stored project token and the database version, and converts the returned entries into
 * PingPair objects.
 */
#region

using NorvoFen.CommonInterfaces;
using System;
using System.Linq;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.Helper;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.Models;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApi;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.Controllers
{
  public sealed class PingServerController : BaseServerBackendController
  {
    private readonly ServerBackendWebApiCallerInformation _information;

    public PingServerController(WebProject context, ServerBackendWebApiCallerInformation information)
      : base(context)
    {
      _information = information;
      // Filling in the project here lets Ping build its settings controller from
      // _information.Project.
      if (_information.Project == null)
      {
        _information.Project = context;
      }
    }

    public PingReceiveModel Ping(PingSendModel input)
    {
      LogCentral.Current.Info("Pinging server with action „" + input.Action + "“.");
      var caller = new ServerBackendWebApiCaller(_information);
      var src = new ServerBackendSettingsController(_information.Project 
                                                      , _information.GlobalFolderEnvironment);
      // A null Values list stays null in the request. Each ping gets a new GUID in "N" format,
      // which is 32 hex digits with no hyphens.
      var result = caller.Ping(new ServerBackendRemoteWebApiPingInputModel
      {
        Action = input.Action,
        Values = input.Values?.Select(p =>
          new PingPair
          {
            Name = p.Name,
            Value = p.Value
          }).ToArray(),
        ThreadId = Guid.NewGuid().ToString("N"),
        ProjectToken = src.MyProjectToken,
        DatabaseVersion = Context.GetDatabaseVersion(),
      });
      _information.Cancelable.CheckThrowCancel();
      // Reply entries expose Key/Value and are copied into Name/Value pairs; a null list stays
      // null.
      var receiveModel = new PingReceiveModel
      {
        Action = result.Action,
        Values = result.Values?.Select(p =>
          new PingPair
          {
            Name = p.Key,
            Value = p.Value
          }).ToArray()
      };
      return receiveModel;
    }
  }
}
