using System;
using System.Windows.Forms;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.Caching;
using NorvoFen.LegacyRuntimeBase.ThreadPooling;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBase.Properties;

namespace NorvoFen.LegacyRuntimeBase.AppHost
{
	/// <summary>
	/// A strongly typed interface to communicate with Producer host.
	/// </summary>
	public interface IRuntimeBaseHost :
		IAppCacheManagerHolder,
		IExceptionNotify
	{
		#region PROPERTIES

		/// <summary>
		/// Gets the users document folder. Returned folder may not exist.
		/// </summary>
		ZlpDirectoryInfo CurrentUserStorageBaseFolderPath
		{
			// The folder is not created by reading this, so callers must create it before writing
			// into it.
			get;
		}

		/// <summary>
		/// External configuration file path or null.
		/// </summary>
		ZlpFileInfo ExternalConfigurationFilePath
		{
			// Null means no external configuration file is in use, so check for null before
			// opening it.
			get;
		}

		/// <summary>
		/// Gets the main form handle to this application or zero.
		/// </summary>
		IntPtr MainFormHandle
		{
			// Zero means there is no main form yet; do not use it as a parent window without
			// checking.
			get;
		}

		/// <summary>
		/// Is this a manufacturer installation (or standard installation).
		/// </summary>
		bool IsManufacturerInstallation
		{
			get;
		}

		/// <summary>
		/// Gets the current used ISO language code. May react
		/// different from .Net ISO language names. Take care!
		/// </summary>
		/// <remarks>Should be cached to gain the highest speed possible!</remarks>
		/// <example>en, de, fr</example>
		string UsedUILanguage2
		{
			// This code is the host's own two-letter code and may differ from the .NET ISO name
			// for the same culture.
			get;
		}

		/// <summary>
		/// Gets the build version of this application.
		/// </summary>
		/// <remarks>Can be null!</remarks>
		Version ApplicationBuildVersion
		{
			// Can be null, so guard before comparing or formatting it.
			get;
		}

		/// <summary>
		/// Gets the build date of this application.
		/// </summary>
		DateTime ApplicationBuildDate
		{
			get;
		}

		/// <summary>
		/// Gets the build flavour of this application.
		/// </summary>
		/// <example>ALPHA, BETA, FINAL</example>
		string ApplicationBuildFlavour
		{
			get;
		}

		/// <summary>
		/// Gets the license constant (License.Property.Name).
		/// </summary>
		string ApplicationLicenseShortName
		{
			get;
		}

		/// <summary>
		/// Gets the resources folder.
		/// </summary>
		ZlpDirectoryInfo ApplicationResourcesFolder
		{
			get;
		}

		/// <summary>
		/// Gets the PlugIns folder.
		/// </summary>
		ZlpDirectoryInfo ApplicationPlugInsFolder
		{
			get;
		}

		/// <summary>
		///	Returns a flag indicating whether program exiting or not.
		/// </summary>
		/// <remarks>
		///	This is intended to provide a service component signal
		///	on host shutdown.
		/// </remarks>
		bool IsExiting
		{
			// Long-running service work should poll this and stop once it turns true.
			get;
		}

		/// <summary>
		/// Gets the thread pool manager (WinForms-Version).
		/// </summary>
		ThreadPoolManager ThreadPoolManager
		{
			get;
		}

		/// <summary>
		/// Gets the runtime configuration bag.
		/// </summary>
		RuntimeBaseConfiguration RuntimeBaseConfiguration
		{
			get;
		}

		/// <summary>
		///	Pause / disable some background threads / idle processing
		///	stuff (to safe CPU resources during moving form around).
		/// </summary>
		bool PauseAllIdleProcessing
		{
			// Readers of this flag are expected to skip background and idle work while it is true.
			get;
			// Whoever sets this to true must set it back to false, or idle processing stays
			// paused.
			set;
		}

		#endregion PROPERTIES

		#region METHODS

		/// <summary>
		/// Forces the host to re-calculate the current culture - if you only
		/// change the culture through Runtime.Base.SelectedCultureName then
		/// <see cref="T:IRuntimeBaseHost"/> does not have a chance to update
		/// it's settings for the actual culture.
		/// </summary>
		void ApplyCulture();

		/// <summary>
		/// Executes a help command on this host.
		/// </summary>
		void ExecuteHelp();

		/// <summary>
		/// Gets the provided exception message with a formatted help link (if
		/// this exception is not an Tools.Exceptions.IHelpLinkHolder or has
		/// no help link then x.Message will be returned).
		/// </summary>
		/// <param name="x">(Was) an IHelpLinkHolder.</param>
		/// <param name="isAHrefCapable">The return text can be best displayed in HTML?</param>
		/// <returns></returns>
		string GetFormattedMessagePlusHelpLink(Exception x, bool isAHrefCapable);

		/// <summary>
		/// Hides the splash screen.
		/// </summary>
		void HideSplash();

		/// <summary>
		/// Gets the online URL for the named command.
		/// </summary>
		/// <param name="command">The command name.</param>
		/// <returns>A URL.</returns>
		string GetOnlineCommandUrl(string command);
		#endregion METHODS
	}
}
