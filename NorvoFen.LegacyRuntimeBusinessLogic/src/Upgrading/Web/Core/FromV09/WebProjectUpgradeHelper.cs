/*
 * Upgrades a web project in place, working on the project, host and original folder given to the
 * constructor. It adds an RSS feed-link script before the closing head tag of template files. It
 * also finds or creates user groups, file asset categories, global attributes and default folder
 * assets in the project's data. It copies a missing, unprotected layout from a list of candidate
 * folders into the project's local layouts folder, and it tests the stored settings for 0.9-era
 * options. The RSS work runs in two steps: each file goes through the file overload of
 * checkInsertRss, which reads the file and hands its text to the string overload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using System.Runtime.Versioning;
using ZetaLongPaths;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts;
using NorvoFen.LegacyRuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Folders;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UserManagement;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Common;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools;
using Ralvenor.VoyagerLibrary.Common;
using IO = System.IO;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV09
{
	/// <summary>
	/// Upgrade helper for refactoring which targets version 0.9.something.
	/// </summary>
	sealed class WebProjectUpgradeHelper
	{
		#region Fields

		/// <summary>
		/// Script inserted into templates. When RSS generation is enabled, it fetches the feeds for
		/// the current page's project folder and writes one alternate link element per feed.
		/// </summary>
		const string RssScriptCode=
@"<$ if Context.Scope.CurrentWebProject.Settings.IsRssGenerationEnabled then $>
				<$ 
				dim feeds 
				set feeds = Context.Scope.CurrentWebProject.RssManager.GetAllFeedInfosForProjectFolder( Context.Scope.CurrentPage.ProjectFolder, Context.Scope.CurrentPage ) 
				dim i 
				for i=0 to feeds.Count-1
					dim info 
					set info = feeds.Item(i) 
				$>
					<link rel=""alternate"" type=""application/rss+xml"" title=""<$=info.RssFeedName$>"" href=""<$=info.RssFeedUrl$>"" />
				<$ next $>
			<$ end if $>";

		/// <summary>
		/// The marker is also the condition on the first line of RssScriptCode, so a file that
		/// already got the script contains it. A case-insensitive search for it stops a second
		/// insertion on later runs.
		/// </summary>
		const string RssPresentCheckCode = "Context.Scope.CurrentWebProject.Settings.IsRssGenerationEnabled";

		readonly IRuntimeBusinessLogicHost _host;
		/// <summary>
		/// Folder the project was loaded from before the upgrade. It is used only to build one of
		/// the candidate Layouts\DEU paths.
		/// </summary>
		readonly string _originalWebProjectFolderPath;
		readonly WebProject _webProject;

		#endregion

		#region Construction

		public WebProjectUpgradeHelper( IRuntimeBusinessLogicHost host, WebProject webProject, string originalWebProjectFolderPath )
		{
			_host=host;
			_webProject=webProject;
			_originalWebProjectFolderPath=originalWebProjectFolderPath;
		}

		#endregion

		#region Private

		/// <summary>
		/// Returns the content with RssScriptCode and a newline inserted just before the first
		/// "&lt;/head" (case-insensitive). Null or empty content, content already holding the
		/// marker, and content without "&lt;/head" come back unchanged. Example:
		/// "&lt;html&gt;&lt;head&gt;&lt;/head&gt;" has "&lt;/head" at index 12, so the script lands
		/// between "&lt;head&gt;" and "&lt;/head&gt;".
		/// </summary>
		static string checkInsertRss( string content )
		{
			if( string.IsNullOrEmpty( content ) )
				return content;
			if( content.IndexOf( RssPresentCheckCode, StringComparison.InvariantCultureIgnoreCase )<0 )
			{
				// Wasnt't RSS-ed yet.
				int indexOfEndHead = content.IndexOf( "</head", StringComparison.InvariantCultureIgnoreCase );
				if( indexOfEndHead>=0 )
				{
					// Hit!
					var workContent =
						content.Insert( indexOfEndHead, RssScriptCode+Environment.NewLine );
					return workContent;
				}
				else
				{
					return content;
				}
			}
			else
			{
				// Was already RSS-ed.
				return content;
			}
		}

		/// <summary>
		/// Reads the file with its detected encoding and writes it back in that same encoding only
		/// when the text changed. Unaffected files are never rewritten, and null or missing paths
		/// are skipped.
		/// </summary>
		void checkInsertRss( ZlpFileInfo filePath )
		{
			if( filePath!=null && filePath.Exists )
			{
				Encoding encoding;
				string content = UnicodeString.ReadTextFile( filePath, out encoding );
				string newContent = checkInsertRss( content );
				if( content!=newContent )
					UnicodeString.WriteTextFile( filePath, newContent, encoding, true, UnicodeString.HtmlCharSetChange.Leave );
			}
		}

		#endregion

		#region Internal

		/// <summary>
		/// Runs the RSS insertion over every file of each linked template project, then over the
		/// files of the default layout's templates folder. The layout is skipped when none is set
		/// or its configuration is protected.
		/// </summary>
		public void CheckAddRssTemplateCode()
		{
			// Get all templates from local template files.
			foreach( var tl in _webProject.SettingsTemplateLink.TemplateLinks )
			{
				var files = tl.GetTemplateProject().TemplateFileManager.GetFilePaths( "*.*" );
				foreach( var file in files )
				{
					checkInsertRss( file );
				}
			}

			// Get all default layout templates.
			var layout =
				_webProject.SettingsLayout.Layout;
			if( layout!=null && !layout.Configuration.IsProtected )
			{
				var files =
					layout.TemplatesFolderPath.GetFiles();
				foreach( var file in files )
				{
					checkInsertRss( file );
				}
			}
		}

		/// <summary>
		/// Returns the ID from the row the updater reads for the given role's integer value. When
		/// there is no such row, it adds an active group named after the role's enum description
		/// and returns the ID that Update writes into newId. The updater is disposed on both paths
		/// by the using block.
		/// </summary>
		internal int checkGetUserGroup( UserRole userRole )
		{
			using( var upd = _webProject.DataQuerier.CreateUpdater() )
			{
				upd.Open( String.Format(
@"SELECT *
						FROM [UserGroup]
						WHERE [Role]={0}", (int)userRole ) );

				if( upd.HasRow )
				{
					int id;
					DBHelper.ReadField( out id, upd.Row[ "ID" ] );
					return id;
				}
				else
				{
					// Create new group for specified role.
					var row = upd.AddNewRow();
					row[ "Name" ] = DBHelper.WriteField( StringHelper.GetEnumDescription( userRole ) );
					row[ "Role" ] = DBHelper.WriteField( (int)userRole );
					row[ "Active" ] = DBHelper.WriteField( true );
					int newId = 0;
					upd.Update( ref newId, "UserGroup" );
					return newId;
				}
			}
		}

		/// <summary>
		/// Recursively ensures that a file asset category exists for the folder and each subfolder,
		/// and parents each new category to the enclosing folder's category. force gives the top
		/// folder a category even if it is missing on disk, but only existing folders are descended
		/// into, and recursive calls pass false. Example: Root containing A and B\C yields
		/// categories Root, A, B and C, with C under B.
		/// </summary>
		internal void doPerformUpdateToVersion86( ZlpDirectoryInfo folder, WebAssetCategory parentCategory, bool force )
		{
			if( folder.Exists || force )
			{
				var cat =
					_webProject.AssetManager.GetFileAssetCategoryBySourceFolder(
						folder );
				if( cat==null )
				{
					cat=new WebAssetCategory( _webProject );
					cat.Type=AssetType.File;
					cat.Parent=parentCategory;
					cat.Name=folder.Name;
					WebObjectBaseExtensions.Store( cat );
					LogCentral.Current.LogInfo( String.Format( "Created file asset category '{0}' for folder '{1}'.", cat, folder ) );
				}

				if( folder.Exists )
				{
					foreach( var sub in folder.GetDirectories() )
					{
						doPerformUpdateToVersion86( sub, cat, false );
					}
				}
			}
		}

		/// <summary>
		/// Creates and stores the attribute only when no attribute with that name exists. An
		/// existing one keeps its current value and category.
		/// </summary>
		internal void checkCreateGlobalAttribute( string attributeName, string attributeValue, string categoryName )
		{
			var attr =
				_webProject.AttributeManager.GetAttributeByName( attributeName );
			if( attr==null )
			{
				attr=new WebAttribute( _webProject );
				attr.Name=attributeName;
				attr.Value=attributeValue;
				attr.CategoryName=categoryName;
				WebObjectBaseExtensions.Store( attr );
			}
		}

		/// <summary>
		/// Does a case-insensitive literal find: find is escaped, so regex characters in it match
		/// as plain text. replaceWith is still read as a Regex.Replace replacement pattern, so "$"
		/// sequences in it are substituted. Null or empty input is returned as given.
		/// </summary>
		internal static string regexReplace( string replaceIn, string find, string replaceWith )
		{
			if( String.IsNullOrEmpty( replaceIn ) )
				return replaceIn;

			find=StringHelper.EscapeRXPattern( find );

			return Regex.Replace( replaceIn, find, replaceWith, RegexOptions.IgnoreCase );
		}

		#endregion

		#region Upgrade layout to local folder helpers

		/// <summary>
		/// Candidate folders in search order: the host's global layouts folder, Layouts\DEU beside
		/// the original and the current project folders, then three Layouts\DEU folders under the
		/// user's Personal folder. The caller stops at the first folder holding the layout, so this
		/// order decides which copy is used.
		/// </summary>
		IEnumerable<string> getPossibleLayoutFolders()
		{
			var result=
				new List<string>()
				{
					_host.GlobalLayoutsFolder.FullName,
					ZlpPathHelper.GetFullPath(
						ZlpPathHelper.Combine(
							_originalWebProjectFolderPath,
							@"..\Layouts\DEU" ) ),
					ZlpPathHelper.GetFullPath(
						ZlpPathHelper.Combine(
							_webProject.ProjectFolderPath.FullName,
							@"..\Layouts\DEU" ) ),
					ZlpPathHelper.Combine(
						Environment.GetFolderPath( Environment.SpecialFolder.Personal ),
						@"NorvoFen Desktop 9\Layouts\DEU" ),
					ZlpPathHelper.Combine(
						Environment.GetFolderPath( Environment.SpecialFolder.Personal ),
						@"NorvoFen 9\Layouts\DEU" ),
					ZlpPathHelper.Combine(
						Environment.GetFolderPath( Environment.SpecialFolder.Personal ),
						@"NorvoFen 10\Layouts\DEU" ),
				};
			return result.ToArray();
		}

		public static void IsLayoutProtected( string layoutBaseFolderPath, out bool layoutExists, out bool layoutProtected )
		{
			var lcFile=
				ZlpPathHelper.Combine( layoutBaseFolderPath, @"meta\configuration.xml" );

			if( ZlpIOHelper.FileExists( lcFile ) )
			{
				var doc=new XmlDocument();
				doc.Load( lcFile );
				var attr=
					doc.SelectSingleNode( "/layout/@isProtected" );
				layoutExists=true;
				layoutProtected=attr!=null && ConvertHelper.ToBoolean( attr.InnerText );
			}
			else
			{
				layoutExists=false;
				layoutProtected=false;
			}
		}

		/// <summary>
		/// Acts only when the project names a layout that cannot be found. It walks the candidate
		/// folders, and the first folder containing the layout ends the search. That layout's tree
		/// is copied into the local layouts folder only if it is unprotected, so a protected match
		/// stops the search without copying anything.
		/// </summary>
		public void CheckMoveGobalOwnLayoutToLocalLayoutsFolder()
		{
			// Check "Global" layout folders.
			if( _webProject.SettingsLayout.IsLayoutDefined && !_webProject.SettingsLayout.ExistsLayout )
			{
				foreach( string p in getPossibleLayoutFolders() )
				{
					bool layoutExists, layoutProtected;
					IsLayoutProtected(
						ZlpPathHelper.Combine( p, _webProject.SettingsLayout.LayoutFolderName ),
						out layoutExists,
						out layoutProtected );

					if( layoutExists )
					{
						if( !layoutProtected )
						{
							ProducerFileHelper.CopyFolderTree(
								new ZlpDirectoryInfo(
									ZlpPathHelper.Combine( p, _webProject.SettingsLayout.LayoutFolderName ) ),
								new ZlpDirectoryInfo(
									ZlpPathHelper.Combine(
										_webProject.SettingsGeneral.LocalLayoutsFolder.FullName,
										_webProject.SettingsLayout.LayoutFolderName ) ),
								null );
						}
						break;
					}
				}
			}
		}

		#endregion

		#region V09 TO V10 upgrade helper methods

		/// <summary>
		/// Treats the project as 0.9 or later when a WebSettingsXml row in Settings contains the
		/// text RssGenerationOption. A project without a Settings table counts as older.
		/// </summary>
		public bool IsV09OrGreater()
		{
			if( _webProject.DataQuerier.ContainsTable( "Settings" ) )
			{
				int countV09AsString =
					ConvertHelper.ToInt32( _webProject.DataQuerier.ExecuteValue(

						@"SELECT COUNT(*) FROM [Settings] 
							WHERE [Name]='WebSettingsXml' AND [Value] LIKE '%RssGenerationOption%'" ) );
				return countV09AsString > 0;
			}

			return false;
		}

		/// <summary>
		/// Ensures the ThickBox and ServerSideScripting folder assets exist, each sourced under
		/// $(ZPStationaryFolder)\Scripting, copied with subfolders to /media/Scripting. Returns
		/// true if either was created. Widget projects get neither and return false. The lookup
		/// strings use escaped backslashes, so they equal the verbatim paths assigned on creation.
		/// </summary>
		public static bool CheckAddDefaultFolderAssets( WebProject webProject )
		{
			// Special logic for widget projects.
			if( !webProject.IsWidgetWebProject )
			{
				bool anythingAdded=false;
				var a=
					webProject.AssetManager.GetFolderAssetBySourceFolder( "$(ZPStationaryFolder)\\Scripting\\ThickBox" );
				if( a==null )
				{
					a=new WebFolderAsset( webProject );
					a.SourceFolderPathAbsolute=@"$(ZPStationaryFolder)\Scripting\ThickBox";
					a.IncludeSubFolders=true;
					a.DestinationFolderRelative=@"/media/Scripting/ThickBox";
					WebObjectBaseExtensions.Store( a );
					anythingAdded=true;
				}

				a=
					webProject.AssetManager.GetFolderAssetBySourceFolder( "$(ZPStationaryFolder)\\Scripting\\ServerSideScripting" );
				if( a==null )
				{
					a=new WebFolderAsset( webProject );
					a.SourceFolderPathAbsolute=@"$(ZPStationaryFolder)\Scripting\ServerSideScripting";
					a.IncludeSubFolders=true;
					a.DestinationFolderRelative=@"/media/Scripting/ServerSideScripting";
					WebObjectBaseExtensions.Store( a );
					anythingAdded=true;
				}
				return anythingAdded;
			}
			else
				return false;
		}

		#endregion
	}
}
