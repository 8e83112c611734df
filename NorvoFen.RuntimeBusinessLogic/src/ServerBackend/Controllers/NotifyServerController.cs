/*
 * Sends notify messages for a project to the server and maps the replies back to client models.
 * Notify converts name/value pairs into PingPair arrays in both directions, while NotifyRaw passes
 * a dictionary through unchanged. Both methods read the project token from the project's
 * server-backend settings and create a fresh caller from the shared information. Both also check
 * for cancellation after the server responds.
 */
using System.Linq;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.Models;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApi;
using NorvoFen.RuntimeBusinessLogic.ServerBackend.RemoteWebApiModels;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.ServerBackend.Controllers
{
    public sealed class NotifyServerController : BaseServerBackendController
    {
        private readonly ServerBackendWebApiCallerInformation
                _information;

        /// <summary>
        /// The context is written into the shared information only when no project is set there
        /// yet, so an existing project takes precedence.
        /// </summary>
        public NotifyServerController(WebProject context, ServerBackendWebApiCallerInformation information)
            : base(context)
        {
            _information = information;
            if (_information.Project == null)
                _information.Project = context;
        }

        public NotifyReceiveModel Notify(NotifySendModel input)
        {
            var caller = new ServerBackendWebApiCaller(_information);
            // Settings are read on every call, so the token sent reflects the current settings.
            var settingsController = new ServerBackendSettingsController(_information.Project, _information.GlobalFolderEnvironment);

            // Null input values stay null, and the pair order is kept.
            var serverResult = caller.Notify(new ServerBackendRemoteWebNotifyInputModel
            {
                    NotifyAction = input.NotifyAction,
                    Values = input.Values?.Select(p => new PingPair
                    {
                            Name  = p.Name,
                            Value = p.Value
                    }).ToArray(),
                    ProjectToken = settingsController.MyProjectToken
            });

            // If cancellation was requested, this throws and the server reply is not returned.
            _information.Cancelable.CheckThrowCancel();

            // Reply pairs expose Key, which is mapped to Name.
            var result = new NotifyReceiveModel
            {
                    Action  = serverResult.Action,
                    Message = serverResult.Message,
                    Values  = serverResult.Values?.Select(p => new PingPair
                    {
                            Name  = p.Key,
                            Value = p.Value
                    }).ToArray()
            };

            return result;
        }

        /// <summary>
        /// Convenience overload. A missing dictionary is sent as null.
        /// </summary>
        public NotifyRawReceiveModel NotifyRaw(string notifyAction,
                System.Collections.Generic.Dictionary<string, object> values = null)
        {
            return NotifyRaw(new NotifyRawSendModel
            {
                    NotifyAction = notifyAction,
                    Values       = values
            });
        }

        public NotifyRawReceiveModel NotifyRaw(NotifyRawSendModel input)
        {
            var caller = new ServerBackendWebApiCaller(_information);
            // The project token comes from the same settings source as in Notify.
            var settingsController = new ServerBackendSettingsController(_information.Project, _information.GlobalFolderEnvironment);

            var serverResult = caller.NotifyRaw(new ServerBackendRemoteWebNotifyRawInputModel
            {
                    NotifyAction = input.NotifyAction,
                    Values       = input.Values,
                    ProjectToken = settingsController.MyProjectToken
            });

            _information.Cancelable.CheckThrowCancel();

            // Only Values are taken from the raw reply.
            var result = new NotifyRawReceiveModel
            {
                    Values = serverResult.Values
            };

            return result;
        }
    }
}
