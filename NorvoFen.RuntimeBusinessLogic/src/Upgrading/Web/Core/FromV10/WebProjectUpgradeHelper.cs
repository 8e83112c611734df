/*
 * Applies later upgrade steps to a web project. It forces single-user mode when user management is
 * disabled, and rewrites old script syntax in every string column of every table. It also adds a
 * primary key to the Permission table, and moves page attributes for meta keywords and meta
 * description into the pages' SEO keywords and description fields. Each step works on the project
 * given to the constructor and can be called on its own.
 */
using System.Data;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Common;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.RuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.RuntimeBusinessLogic.Upgrading.Template.Core.FromV10;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV10
{
	using WebProject = NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject;
	internal sealed class WebProjectUpgradeHelper
	{
		private readonly WebProject _webProject;

		public WebProjectUpgradeHelper(WebProject webProject)
		{
			_webProject = webProject;
		}

		internal void CheckReallyTurnOffUserManagement()
		{
			// Settings are stored only when the mode actually changes.
			if (_webProject.SettingsGeneral.UserManagementDisabled && !_webProject.SettingsGeneral.IsSingleUserMode)
			{
				_webProject.SettingsGeneral.IsSingleUserMode = true;
				_webProject.SettingsGeneral.Store();
			}
		}

		/// <summary>
		/// Each table is loaded in full, and every string field is passed through the template
		/// upgrader's syntax replacement. A table is written back only if some field changed, with
		/// its original identity values kept so that IDs stay the same. Each changed row is logged
		/// with its first column value and its 1-based index.
		/// </summary>
		internal void ReplaceScriptSyntax()
		{
			string[] tableNames = _webProject.DataQuerier.GetTableNames();
			if (tableNames != null)
			{
				foreach (string tableName in tableNames)
				{
					using (IAdoNetUpdater updater = _webProject.DataQuerier.CreateUpdater())
					{
						updater.Open(string.Format("SELECT * FROM [{0}]", tableName));

						if (updater.Rows != null)
						{
							bool anyChange = false;
							int rowIndex = 0;

							// iterate over rows
							foreach (DataRow dataRow in updater.Rows)
							{
								bool anyDataPartOfRowChanged = false;

								// iterate over all fields
								foreach (DataColumn dc in updater.Table.Columns)
								{
									// Only string columns are rewritten; columns of other types
									// are left untouched.
									if (dc.DataType == typeof (string))
									{
										string current;
										DBHelper.ReadField(out current, dataRow[dc]);
										string newValue = TemplateProjectUpgradeHelper.ReplaceScriptSyntax(current);
										if (newValue != current)
										{
											dataRow[dc] = DBHelper.WriteField(newValue);
											anyChange = true;
											anyDataPartOfRowChanged = true;
										}
									}
								} // end of column loop

								if (anyDataPartOfRowChanged)
								{
									LogCentral.Current.LogInfo(
										string.Format(
											"Changes script syntax in table '{0}', row '{1}' with index {2}.",
											tableName, dataRow[0], rowIndex + 1));
								}
								rowIndex++;
							} // end of row loop

							if (anyChange)
							{
								updater.Update(IdentityControl.KeepOriginalIdentity);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// The primary key is attempted in two forms, a standard ALTER TABLE constraint and then a
		/// CREATE INDEX with PRIMARY. A DbException from either is logged as a warning and ignored,
		/// so the second statement still runs and the upgrade continues.
		/// </summary>
		public void UpgradeTo10Dot7Dot2()
		{
			try
			{
				_webProject.DataQuerier.ExecuteNonQuery(@"ALTER TABLE [Permission] ADD CONSTRAINT PK_Permission_4238433423
				PRIMARY KEY (ID)");
			}
			catch (System.Data.Common.DbException ex)
			{
				LogCentral.Current.LogWarn("Ignoring DB exception during UpgradeTo10Dot7Dot2.", ex);
			}
			try
			{
				_webProject.DataQuerier.ExecuteNonQuery(@"CREATE INDEX PK_Permission_4238433423 ON [Permission] (ID) WITH PRIMARY");
			}
			catch (System.Data.Common.DbException ex)
			{
				LogCentral.Current.LogWarn("Ignoring DB exception during UpgradeTo10Dot7Dot2.", ex);
			}
		}

		public void CopyMetaAttributes(IUpgradeInfoSink info)
		{
			// Every page is included, whether active or inactive, dirty or clean.
			var pages = _webProject.PageManager.GetAllPagesDeep(PageActiveMode.All,
			                                                    PageRetrieveDirtyMode.DirtyAndClean,
			                                                    StoreInformation.All);
			foreach (WebPage page in pages)
			{
				doCopyMetaAttributes(info, page);
			}
		}

		/// <summary>
		/// Only empty fields are filled, and only from attributes set on the page itself, not
		/// inherited ones. Values longer than 250 characters are cut to their first 250 with a
		/// warning; a 300-character keyword value stores 250 and logs one warning. The page is
		/// stored once if either field changed.
		/// </summary>
		private static void doCopyMetaAttributes(IUpgradeInfoSink info, WebPage page)
		{
			bool isDirty = false;
			if (string.IsNullOrEmpty(page.SeoKeywords))
			{
				const string attribName = "meta_keywords";
				WebAttribute attribute = page.GetAttributeByName(attribName, AttributeSearchMode.DoNotSearchInheritance);
				if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
				{
					if (attribute.Value.Length > 250)
						info.LogWarning(string.Format(WebUpgradingResources.MetaKeywordsTruncated, page.NameOrTitle));
					page.SeoKeywords = attribute.Value.Left(250);
					isDirty = true;
				}
			}
			if (string.IsNullOrEmpty(page.Description))
			{
				const string attribName = "meta_description";
				WebAttribute attribute = page.GetAttributeByName(attribName, AttributeSearchMode.DoNotSearchInheritance);
				if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
				{
					if (attribute.Value.Length > 250)
						info.LogWarning(string.Format(WebUpgradingResources.MetaDescriptionTruncated, page.NameOrTitle));
					page.Description = attribute.Value.Left(250);
					isDirty = true;
				}
			}

			if (isDirty)
				page.Store();
		}
	}
}
