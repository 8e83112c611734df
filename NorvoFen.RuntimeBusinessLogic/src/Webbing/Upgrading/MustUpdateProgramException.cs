/*
 * Exception type with no fields of its own; each constructor passes its arguments unchanged to the
 * base Exception.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Upgrading
{
	[Serializable]
	public class MustUpdateProgramException : Exception
	{
		public MustUpdateProgramException()
			: base()
		{
		}

		public MustUpdateProgramException(string message)
			: base(message)
		{
		}

		public MustUpdateProgramException(string message, Exception inner)
			: base(message, inner)
		{
		}

		/// <summary>
		/// Deserialization constructor: the base class restores the message and inner exception
		/// from the serialized data.
		/// </summary>
		protected MustUpdateProgramException(
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}
}
