/*
 * Exception for inheritance operations that carries a type. The type's localized description, read
 * from its LocalizableDescription attribute through StringHelper.GetEnumDescription, always leads
 * the Message text.
 */
using System;
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Articles.Inheritance.Helper
{
	[Serializable]
	public class InheritanceException : Exception
	{
		public enum InheritanceExceptionType
		{
			[LocalizableDescription("SR_OperationNotAllowed", typeof(Resources))]
			OperationNotAllowed,
			[LocalizableDescription("SR_UnexpectedOperation", typeof(Resources))]
			UnexpectedOperation,
		}
		/// <summary>
		/// Holds the caller's text. It stays null for the type-only constructor, in which case
		/// Message is just the description.
		/// </summary>
		private readonly string _localMessage;
		public InheritanceException(InheritanceExceptionType exceptionType)
		{
			ExceptionType = exceptionType;
		}


		public InheritanceException(InheritanceExceptionType exceptionType, string message) : base(message)
		{
			_localMessage = message;
			ExceptionType = exceptionType;
		}


		public InheritanceException(InheritanceExceptionType exceptionType, string message, Exception inner)
			: base(message, inner)
		{
			_localMessage = message;
			ExceptionType = exceptionType;
		}

		public InheritanceExceptionType ExceptionType { get; private set; }

		/// <summary>
		/// With a non-empty message "X", the result is the description, a space, then "X".
		/// base.Message is never consulted, so the default exception text never appears.
		/// </summary>
		public override string Message
		{
			get
			{
				string m1 = _localMessage;
				string m2 = StringHelper.GetEnumDescription(ExceptionType, true);
				if (!string.IsNullOrEmpty(m1))
					return string.Format("{0} {1}", m2, m1);
				return m2;
			}
		}
	}
}
