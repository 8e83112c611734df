/*
 * Carries the stored entity and an arbitrary caller-supplied state object to handlers; both are
 * fixed at construction and read-only afterwards.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects
{
	public class WebEntityStoredEventArgs : EventArgs
	{
		private readonly WebEntityBase entity;
		private readonly object userState;
		public WebEntityStoredEventArgs(WebEntityBase entity, object userState)
		{
			this.entity = entity;
			this.userState = userState;
		}

		public WebEntityBase Entity
		{
			get { return this.entity; }
		}

		public object UserState
		{
			get { return this.userState; }
		}
	}
}
