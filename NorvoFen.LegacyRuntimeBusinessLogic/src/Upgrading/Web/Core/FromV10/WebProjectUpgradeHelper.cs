/*
 * Upgrades a web project to the 1.0 format. It switches on single-user mode when user management
 * is disabled, rewrites script syntax in every string column of every table, and gives the
 * Permission table a primary key on ID. It also fills empty page SEO keywords and descriptions
 * from the pages' meta attributes. Each method works on the project passed to the constructor and
 * stores its own changes.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Runtime.Versioning;
using NorvoFen.LegacyRuntimeBase.Sys;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Common;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools;
using Ralvenor.VoyagerLibrary.Common;
using IO=System.IO;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV10
{
	/// <summary>
	/// Upgrade helper for refactoring which targets version 1.0.0.0 .
	/// </summary>
	sealed class WebProjectUpgradeHelper
	{
		readonly WebProject _webProject;

		public WebProjectUpgradeHelper( WebProject webProject )
		{
			_webProject=webProject;
		}

		/// <summary>
		/// Stores settings only when user management is disabled and single-user mode is still off,
		/// so a repeat run writes nothing.
		/// </summary>
		internal void CheckReallyTurnOffUserManagement()
		{
			if( _webProject.SettingsGeneral.UserManagementDisabled && !_webProject.SettingsGeneral.IsSingleUserMode )
			{
				_webProject.SettingsGeneral.IsSingleUserMode=true;
				_webProject.SettingsGeneral.Store();
			}
		}

		/// <summary>
		/// For each table, loads all rows and passes every string column value through the template
		/// helper's ReplaceScriptSyntax, writing back the values that differ. The updater commits
		/// only if something in that table changed. Each changed row is logged with its first
		/// column and its 1-based position, because total counts every row, changed or not.
		/// </summary>
		internal void ReplaceScriptSyntax()
		{
			var tables = _webProject.DataQuerier.GetTableNames();
			if( tables!=null )
			{
				foreach( string t in tables )
				{
					using( var upd=_webProject.DataQuerier.CreateUpdater() )
					{
						// Select all from table.
						upd.Open( String.Format( "SELECT * FROM [{0}]", t ) );
						if( upd.Rows!=null )
						{
							bool changed=false;
							int total = 0;
							foreach( DataRow row in upd.Rows )
							{
								bool changedRow=false;
								foreach( DataColumn col in upd.Table.Columns )
								{
									if( col.DataType==typeof( string ) )
									{
										string value;
										DBHelper.ReadField( out value, row[col] );
										string newValue =
											Template.Core.FromV10.TemplateProjectUpgradeHelper.ReplaceScriptSyntax( value );

										if( newValue!=value )
										{
											row[ col ] = DBHelper.WriteField( newValue );
											changed=true;
											changedRow=true;
										}
									}
								}

								if( changedRow )
								{
									LogCentral.Current.LogInfo( String.Format( "Changes script syntax in table '{0}', row '{1}' with index {2}.", t, row[0], total+1 ) );
								}
								
								total++;
							}

							if( changed )
							{
								upd.Update();
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Tries two statements that make ID the primary key of Permission: an ALTER TABLE
		/// constraint, then a CREATE INDEX ... WITH PRIMARY form. A DbException from either is
		/// logged as a warning and swallowed, so the second still runs after the first fails and
		/// neither failure stops the upgrade.
		/// </summary>
		public void UpgradeTo10Dot7Dot2()
		{
			try
			{
				// Set new primary key index name and column in 'Permission' table.
				_webProject.DataQuerier.ExecuteNonQuery(
					@"ALTER TABLE [Permission] ADD CONSTRAINT PK_Permission_4238433423
				PRIMARY KEY (ID)" );
			}
			catch( DbException ex )
			{
				LogCentral.Current.LogWarn( "Ignoring DB exception during UpgradeTo10Dot7Dot2.", ex );
			}

			try
			{
				_webProject.DataQuerier.ExecuteNonQuery(
					@"CREATE INDEX PK_Permission_4238433423 ON [Permission] (ID) WITH PRIMARY" );
			}
			catch( DbException ex )
			{
				LogCentral.Current.LogWarn( "Ignoring DB exception during UpgradeTo10Dot7Dot2.", ex );
			}
		}

		/// <summary>
		/// Visits every page, active or inactive, dirty or clean, and copies its meta attributes.
		/// </summary>
		public void CopyMetaAttributes( IUpgradeInfoSink info )
		{
			// Get all pages.
			var pages=
				_webProject.PageManager.GetAllPagesDeep( PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveDirtyMode.DirtyAndClean, NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring.StoreInformation.All );
			foreach( var page in pages )
			{
				doCopyMetaAttributes( info, page );
			}
		}

		/// <summary>
		/// Fills SeoKeywords from meta_keywords and Description from meta_description, each only
		/// when the field is empty and the page's own (not inherited) attribute is non-empty.
		/// Values over 250 characters are cut to the first 250 and reported as a warning naming the
		/// page. Example: a 300-character keyword attribute gives one warning and stores 250
		/// characters. The page is stored once, and only if a field was set.
		/// </summary>
		static void doCopyMetaAttributes( IUpgradeInfoSink info, WebPage page )
		{
			bool changed=false;

			// Copy 'seoKeyWords' attribute.
			if( String.IsNullOrEmpty( page.SeoKeywords ) )
			{
				var metaKeywordsAttr=
					page.GetAttributeByName( "meta_keywords", AttributeSearchMode.DoNotSearchInheritance );
				if( metaKeywordsAttr!=null && !String.IsNullOrEmpty( metaKeywordsAttr.Value ) )
				{
					if( metaKeywordsAttr.Value.Length > 250 )
					{
						info.LogWarning( String.Format(
							WebUpgradingResources.MetaKeywordsTruncated,
							page.NameOrTitle ) );
					}
					page.SeoKeywords = StringHelper.Left( metaKeywordsAttr.Value, 250 );
					changed=true;
				}
			}

			// Copy 'description' attribute.
			if( String.IsNullOrEmpty( page.Description ) )
			{
				var metaDescAttr=
					page.GetAttributeByName( "meta_description", AttributeSearchMode.DoNotSearchInheritance );
				if( metaDescAttr!=null && !String.IsNullOrEmpty( metaDescAttr.Value ) )
				{
					if( metaDescAttr.Value.Length > 250 )
					{
						info.LogWarning( String.Format(
							WebUpgradingResources.MetaDescriptionTruncated,
							page.NameOrTitle ) );
					}
					page.Description = StringHelper.Left( metaDescAttr.Value, 250 );
					changed=true;
				}
			}

			// Store page when changed.
			if( changed )
			{
				page.Store();
			}
		}
	}
}
