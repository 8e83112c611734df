using System;
using System.IO;
using System.Reflection;

namespace NorvoFen.RuntimeBase.App
{
	public static class ProducerAssemblyInformation
	{
		public static Version EntryAssemblyVersion => ( ( Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly() ).GetName().Version ?? new Version() );
		public static string CallingAssemblyLocation => Assembly.GetCallingAssembly().Location;
		public static string ExecutingAssemblyLocation => Assembly.GetExecutingAssembly().Location;
		public static string EntryAssemblyLocation => ( Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly() ).Location;
		public static Version ApplicationBuildVersion => EntryAssemblyVersion;

		public static string ApplicationBuildVersionShort
		{
			get
			{
				string applicationBuildVersionShort = ApplicationBuildVersion.ToString();
				while ( applicationBuildVersionShort.EndsWith( ".0" ) )
				{
					applicationBuildVersionShort = applicationBuildVersionShort.Substring( 0, applicationBuildVersionShort.Length - @".0".Length );
				}
				return applicationBuildVersionShort;
			}
		}

		public static DateTime ApplicationBuildDate => string.IsNullOrEmpty( EntryAssemblyLocation ) ? DateTime.Now : new FileInfo( EntryAssemblyLocation ).LastWriteTime;

		public static string ApplicationBuildFlavour =>
#if DEBUG
		"DEBUG"
#else
			"RELEASE"
#endif
			;
	}
}
