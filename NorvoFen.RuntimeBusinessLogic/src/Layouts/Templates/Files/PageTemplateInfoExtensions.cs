/*
 * Adds lookups on a PageTemplateInfo: finding an area by name, reading Image as a number, deciding
 * whether the template file is the default one, and locating the template's image file in its
 * folder.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.Layouts.Core;
using ZetaShortPaths;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Templates.Files
{
	public static class PageTemplateInfoExtensions
	{
		public static PageTemplateAreaInfo GetAreaInfo( this PageTemplateInfo info, string areaName, bool throwOnNotFound = true )
		{
			PageTemplateAreaInfo arInfo = info.AreaInfos ? .
				FirstOrDefault( ai => ai.Name.EqualsNoCase( areaName ) );

			// A null AreaInfos also ends here. The exception carries the whole info, serialized as
			// indented JSON, in Data["Info"].
			if ( arInfo == null && throwOnNotFound )
				throw new Exception( "Bereich mit dem Namen '" + areaName + "' wurde nicht gefunden." ) { Data = { [ "Info" ] = JsonConvert.SerializeObject( info, Formatting.Indented ) } };

			return arInfo;
		}

		public static int GetStockImageNumber( this PageTemplateInfo info )
		{
			return ConvertHelper.ToInt32( info.Image );
		}

		public static string GetFileNameWithoutExtension( this PageTemplateInfo info )
		{
			return ZspPathHelper.GetFileNameWithoutExtension( info.FileName );
		}

		static FileInfo GetFilePath( this PageTemplateInfo info )
		{
			var filePath = ZspPathHelper.Combine( info.FolderPath, info.FileName );

			return filePath != null ? new FileInfo( filePath ) : null;
		}

		public static bool GetIsDefault( this PageTemplateInfo info )
		{
			var fi = GetFilePath( info );
			// A null FileInfo or an empty name makes the first test true and stops evaluation
			// before fi.Name is used. Otherwise, Default.html for example gives Default, which is
			// compared with default through EqualsNoCase.
			return
				string.IsNullOrEmpty( fi?.Name ) ||
				ZspPathHelper.GetFileNameWithoutExtension( fi.Name ).EqualsNoCase( "default" );
		}

		public static FileInfo GetImageFilePath( this PageTemplateInfo info )
		{
			// A null info makes info?.Image null, so the method returns before it reaches
			// info.FolderPath.
			if ( string.IsNullOrEmpty( info ?. Image ) || string.IsNullOrEmpty( info.FolderPath ) )
				return null;

			var folder = new DirectoryInfo( info.FolderPath );

			var file = folder.CombineFile( info.Image );

			if ( file != null && file.Exists )
				return file;

			// Second attempt: an Image of logo or logo. becomes the pattern logo.*, and only
			// matches whose extension ends in .svg are kept. The first match that exists is
			// returned, or null if none exists.
			var files = folder
				.SafeGetFiles( info.Image.TrimEnd( '.' ) + ".*" )
				.Where( f => f.Extension.EndsWithAnyNoCase( ".svg" ) )
				;

			return files.FirstOrDefault( f => f != null ? f.Exists : false );
		}
	}
}
