/*
 * Forwards a function-call request model to the taskbar-buddy/call-function route and returns the
 * server's response model unchanged, in blocking and asynchronous forms. Both methods check the
 * argument first, then create and dispose a client inside the exception wrapper, and turn a null
 * response into NullReferenceException.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using RestSharp;
using NorvoFen.BackendRuntime.WebApiAccessor.Base;
using NorvoFen.BackendRuntime.WebApiAccessor.Models;
using NorvoFen.BackendRuntime.WebApiAccessor.Models.TaskBarBuddy;
using static NorvoFen.BackendRuntime.WebApiAccessor.Internals.RestSharpExtensions;

namespace NorvoFen.BackendRuntime.WebApiAccessor
{
	public sealed class TaskBarBuddyCommunicationRestApiManager : BaseManager
	{
		public TaskBarBuddyCommunicationRestApiManager(ServerInformation si) : base(si)
		{
		}

		/// <summary>
		/// The caller's request model is sent as the JSON body as is, so every field it sets
		/// reaches the server without any mapping step.
		/// </summary>
		public TaskBarBuddyFunctionCallResponseApiModel CallFunctionSync(TaskBarBuddyFunctionCallRequestApiModel info)
		{
			if (info == null)
			{
				throw new ArgumentNullException(nameof(info));
			}

			return DoCallExceptionWrapped("TaskBarBuddyCommunicationRestApiManager.CallFunctionSync", () =>
			{
				using var client = CreateAuthenticatedClient();
				var request = new RestRequest("taskbar-buddy/call-function", Method.Get).AddJsonBody(info);
				return client.IntelliPost<TaskBarBuddyFunctionCallResponseApiModel>(request) ?? throw new NullReferenceException();
			});
		}

		public async Task<TaskBarBuddyFunctionCallResponseApiModel> CallFunction(TaskBarBuddyFunctionCallRequestApiModel info, CancellationToken cancellationToken = default)
		{
			if (info == null)
			{
				throw new ArgumentNullException(nameof(info));
			}

			return await DoCallExceptionWrappedAsync("TaskBarBuddyCommunicationRestApiManager.CallFunction", async () =>
			{
				using var client = await CreateAuthenticatedClientAsync(cancellationToken);
				// Stops after client creation if cancellation was already requested, before the
				// request is built.
				cancellationToken.ThrowIfCancellationRequested();
				var request = new RestRequest("taskbar-buddy/call-function", Method.Get).AddJsonBody(info);
				return await client.IntelliPostAsync<TaskBarBuddyFunctionCallResponseApiModel>(request, cancellationToken) ?? throw new NullReferenceException();
			});
		}
	}
}
