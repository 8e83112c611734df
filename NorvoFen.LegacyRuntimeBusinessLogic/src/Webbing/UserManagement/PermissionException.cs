// The project's own error of the legacy user management: the current user lacks the permission for an operation.
using System;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UserManagement
{
	[Serializable]
	public class PermissionException : Exception
	{
		public PermissionException(string message) : base(message)
		{
		}
	}
}
