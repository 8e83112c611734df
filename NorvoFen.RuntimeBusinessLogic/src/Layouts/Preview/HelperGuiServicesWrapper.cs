/*
 * Supplies an IGuiServices whose exception handler is the one given to the constructor and whose
 * asynchronous stop check does nothing.
 */
using NorvoFen.RuntimeBusinessLogic.Gui;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Preview
{
	public class HelperGuiServicesWrapper : IGuiServices
	{
		public HelperGuiServicesWrapper(IExceptionHandler exceptionHandler)
		{
			_exceptionHandler = exceptionHandler;
		}

		IExceptionHandler IGuiServices.ExceptionHandler => _exceptionHandler;

		void IGuiServices.CheckAsyncStopProcessing()
		{
		}

		private readonly IExceptionHandler _exceptionHandler;
	}
}
