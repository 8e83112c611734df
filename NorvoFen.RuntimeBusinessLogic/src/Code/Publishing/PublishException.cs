/*
 * Exception for publishing failures that can carry the PublishEngine involved and a flag, read
 * back through Engine and IsError; constructors without them leave these null and false.
 */
using System;
using System.Runtime.Serialization;

namespace NorvoFen.RuntimeBusinessLogic.Code.Publishing
{
	[Serializable]
	public class PublishException : Exception
	{
		private readonly PublishEngine engine;
		private readonly bool error;

		public PublishException()
		{
		}

		public PublishException(string message) : base(message)
		{
		}

		public PublishException(string message, Exception inner) : base(message, inner)
		{
		}

		protected PublishException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		/// <summary>
		/// No message is passed, so Message falls back to the default text of Exception.
		/// </summary>
		public PublishException(PublishEngine engine, bool error)
		{
			this.engine = engine;
			this.error = error;
		}

		public PublishException(PublishEngine engine, bool error, string message) : base(message)
		{
			this.engine = engine;
			this.error = error;
		}

		public PublishException(PublishEngine engine, bool error, string message, Exception inner) : base(
			message, inner)
		{
			this.engine = engine;
			this.error = error;
		}

		/// <summary>
		/// The engine and flag come from the caller rather than from info.
		/// </summary>
		protected PublishException(PublishEngine engine, bool error, SerializationInfo info,
			StreamingContext context) : base(info, context)
		{
			this.engine = engine;
			this.error = error;
		}

		public PublishEngine Engine
		{
			get { return engine; }
		}

		/// <summary>
		/// Returns the flag given at construction, or false when the constructor took none.
		/// </summary>
		public bool IsError
		{
			get { return error; }
		}
	}
}
