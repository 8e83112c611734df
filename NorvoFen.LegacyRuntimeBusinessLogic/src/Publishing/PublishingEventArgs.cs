/*
 * Event data with one settable Cancel flag, which defaults to false.
 */
using System;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing
{
	public class PublishingEventArgs : EventArgs
	{
		public bool Cancel { get; set; }
	}
}
