using System;
using System.Runtime.Serialization;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Core
{
	/// <summary>
	/// A template or grid that cannot be rendered as written (a missing template value, a grid
	/// used where it is not allowed).
	/// </summary>
	[Serializable]
	public class RenderException : Exception
	{
		public RenderException()
		{
		}

		public RenderException(string message) : base(message)
		{
		}

		public RenderException(string message, Exception inner) : base(message, inner)
		{
		}

		protected RenderException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
