/*
 * Exception for cloud project failures that carries a category, Unknown or LockedByOther, which
 * callers read through Type to tell the cases apart.
 */
using System;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Cloud {

	[Serializable()]
	public class CloudException : Exception {

		public enum ExceptionType {
			Unknown,
			LockedByOther,
		}

		/// <summary>
		/// new ExceptionType() gives the enum's zero value, Unknown, so every constructor except
		/// the one taking a type leaves Type as Unknown.
		/// </summary>
		private readonly ExceptionType _exceptionType = new ExceptionType();

		//Serializable exceptions need a default constructor
		public CloudException() {}

		public CloudException(ExceptionType exceptionType, string message)
			: base(message) {

			this._exceptionType = exceptionType;

		}

		public CloudException(string message, Exception inner)
			: base(message, inner) {
		}

		//Serializable exceptions need serialization constructor too
		protected CloudException(
		System.Runtime.Serialization.SerializationInfo info,
		System.Runtime.Serialization.StreamingContext context)
			: base(info, context) {
		}

		public ExceptionType Type {
			get {
				return this._exceptionType;
			}

		}

	}
}
