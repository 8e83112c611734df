using Ralvenor.VoyagerLibrary.Data;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBase.LoggingListener;
using NorvoFen.LegacyRuntimeBusinessLogic.Project.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Entities;
using NorvoFen.LicensingV12.Products;

namespace NorvoFen.LegacyRuntimeBusinessLogic.AppHost
{
	/// <summary>
	/// Enhances the IHost of the Core with the ability to create data access objects
	/// from the Zeta.VoyagerLibrary.Data namespace.
	/// </summary>
	public interface IRuntimeBusinessLogicHost
		: IBusinessLogicHost
	{
		/// <summary>
		/// Supplies data access factories and host services to the runtime business logic; the web
		/// variant is bound to one web project.
		/// </summary>
		IDaoFactory CreateDaoFactory();

		IDaoFactory CreateDaoFactoryWeb(WebProject project);

		ILoggingListener LoggingListener { get; }

		ProductInfo ProductInfo { get; }

		string IpcPipeForCleanupWizardCommands { get; }

		string JoinHexKey { get; }
	}
}
