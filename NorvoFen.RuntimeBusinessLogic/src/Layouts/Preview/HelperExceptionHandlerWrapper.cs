/*
 * Implements IExceptionHandler by rethrowing every exception it is asked to show instead of
 * displaying it.
 */
using System;
using NorvoFen.RuntimeBusinessLogic.Gui;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Preview
{
	public class HelperExceptionHandlerWrapper : IExceptionHandler
	{
		void IExceptionHandler.ShowException(Exception exception)
		{
			throw exception;
		}
	}
}
