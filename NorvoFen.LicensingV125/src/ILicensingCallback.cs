/*
 * Hooks the host supplies to licensing: activation progress reports, a web proxy, backend URL
 * replacement and extra string values.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using LicenseManager = NorvoFen.LicensingV125.LicenseManager;

namespace NorvoFen.LicensingV12
{
	public interface ILicensingCallback
	{
		void LicenseActivationProgress(LicenseManager sender, LicenseActivationProgressEventArgs args);

		IWebProxy GetProxy();

		string ReplaceDefaultBackendUrl(string url);

		Dictionary<string, string> GetAdditionalValues();
	}
}
