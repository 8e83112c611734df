/*
 * Link checker host: cancellation, running async work with a supplied proxy inside proxy
 * protection, and text or structured progress reports.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.LinkChecking
{
	public interface ILinkCheckerEnvironment
	{
		Cancelable Cancelable { get; }
		Task DoProxyProtect(Func<IWebProxy, Task> methodToProtect);

		void ReportProgressSimple(string text);
		void ReportProgress(ProgressInfo progressInfo);
	}
}
