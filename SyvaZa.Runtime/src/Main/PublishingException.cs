/*
 * Exception type for publishing failures, marked serializable and offering the three standard
 * exception constructors.
 */
using System;

namespace SyvaZa.Runtime.Main
{
	[Serializable]
	public class PublishingException : Exception
	{
		public PublishingException()
		{
		}
		public PublishingException(string message)
			: base(message)
		{
		}
		public PublishingException(string message, Exception inner)
			: base(message, inner)
		{
		}
	}
}
