/*
 * Event data for adjusting a page's output file name: handlers read the original FileName and the
 * VersioningVersion and may replace Result, which starts as the proposed name.
 */
namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages {
	#region Using Directives
	using System;
	using Ralvenor.EnterpriseLibrary.Common;
	using Ralvenor.EnterpriseLibrary.Tools;

	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Versioning;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
	using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;
	#endregion

	/// <summary>Describes the data needed to decorate a page's output file name.</summary>
	public class NeedDecoratePageOutputFileNameEventArgs : EventArgs {
		private readonly string _fileName;
		private string _result;
		private readonly VersioningVersion _versioningVersion;

		public NeedDecoratePageOutputFileNameEventArgs(string fileName, string proposedResult, VersioningVersion versioningVersion) {
			this._fileName = fileName;
			this._result = proposedResult;
			this._versioningVersion = versioningVersion;
		}

		public string FileName {
			get { return this._fileName; }
		}

		/// <summary>
		/// The only writable value here; a handler that leaves it unchanged keeps the proposed name
		/// passed to the constructor.
		/// </summary>
		public string Result {
			get { return this._result; }
			set { this._result = value; }
		}

		public VersioningVersion VersioningVersion {
			get { return this._versioningVersion; }
		}
	}
}
