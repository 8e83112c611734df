/*
 * Upgrades a web project's database so page content can be grouped into paragraphs and paragraph
 * columns, then links the existing articles and databases to them. CreateParagraphTables builds
 * the schema in a fixed order: first the Paragraph table, then ParagraphColumn, whose foreign key
 * points at Paragraph, then new PageItem and Page columns whose keys point at both tables, and
 * finally the views are rebuilt. Each step first checks whether its table or column is already
 * there, so a partly upgraded database only receives the missing parts. ConvertPageItems needs
 * that schema to exist; it gives each article and database item a paragraph and a column if it
 * lacks them. A shared Cancelable is checked between steps and during loops, and cancelling throws
 * to abort the run.
 */
using System;
using System.Data.SqlClient;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Common.IO;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.ParagraphColumns.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.PageContent.Paragraphs.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Webbing.ProjectStorage;
using NorvoFen.RuntimeBusinessLogic.Webbing.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;



namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core.FromV11
{
	using WebProject = NorvoFen.RuntimeBusinessLogic.Webbing.Projects.WebProject;
		/// <summary>
		/// Holds the project whose database is changed and the cancel token. It keeps no other
		/// state, so its methods can be called in any order once the schema steps have run.
		/// </summary>
		internal sealed class ParagraphUpgradeHelper
		{
				
				/// <summary>
				/// Passed to CancelHelper.CheckThrowCancel before each schema step and periodically
				/// inside the item loops.
				/// </summary>
				private readonly Cancelable _cancelable;
				/// <summary>
				/// Gives access to the DataQuerier that runs the DDL, the database type that
				/// selects the script dialect, and the page item manager.
				/// </summary>
				private readonly WebProject _webProject;
				

				public ParagraphUpgradeHelper(WebProject webProject, Cancelable cancelable)
				{
						this._webProject = webProject;
						this._cancelable = cancelable;
				}



				/// <summary>
				/// The order of these three calls is required: ParagraphColumn references
				/// Paragraph, and the PageItem foreign keys reference both tables.
				/// </summary>
				public void CreateParagraphTables()
				{
						this.doCreateParagraphTable();
						this.doCreateParagraphColumnTable();
						this.doCreatePageItemParagraphColumns();
				}


				/// <summary>
				/// Chooses a create script for Jet, SQL Server or VistaDB and runs it. Any other
				/// database type throws ArgumentOutOfRangeException before anything is executed.
				/// </summary>
				private void doCreateParagraphTable()
				{
						CancelHelper.CheckThrowCancel(this._cancelable, null);

						// If the table already exists, the whole step is skipped, and its existing
						// columns and constraints are left as they are.
						if (!this._webProject.DataQuerier.ContainsTable("[Paragraph]"))
						{


								string queryString = null;
								switch (this._webProject.DatabaseInformation.DatabaseType)
								{
										// Jet syntax: COUNTER gives an auto-numbered ID, LONG and
										// TEXT stand in for int and nvarchar, and the primary key
										// is declared inline.
										case WebDatabaseType.Jet:
												queryString = @"
                            CREATE TABLE [Paragraph] (
	                            [ID] COUNTER,
	                            [PageID] LONG,
	                            [AreaName] TEXT(255),
	                            [OrderPosition] LONG,
	                            [UniqueStoreID] TEXT(50),
	                            CONSTRAINT [PrimaryKey] PRIMARY KEY ([ID])
                            )
                            GO

                            ALTER TABLE [Paragraph]   ADD  CONSTRAINT [fgn_key_paragraph_page] FOREIGN KEY([PageID])
                            REFERENCES [Page] ([ID])
                            ON UPDATE NO ACTION
                            ON DELETE NO ACTION;

                            GO
                            ";
												break;

										// SQL Server creates ID as an IDENTITY column with a
										// clustered primary key in a single statement, then adds
										// the foreign key to Page in a second batch.
										case WebDatabaseType.SqlServer:
												queryString = @"
                            CREATE TABLE [dbo].[Paragraph](
	                            [ID] [int] IDENTITY(1,1) NOT NULL,
	                            [PageID] [int] NULL,
	                            [AreaName] [nvarchar](255) NULL,
	                            [OrderPosition] [int] NULL,
	                            [UniqueStoreID] [nvarchar](50) NULL
                             CONSTRAINT [PK_Paragraph] PRIMARY KEY CLUSTERED 
                            (
	                            [ID] ASC
                            ) 
                            ) 
                            GO

                            ALTER TABLE [Paragraph]   ADD  CONSTRAINT [fgn_key_paragraph_page] FOREIGN KEY([PageID])
                            REFERENCES [Page] ([ID])
                            ON UPDATE NO ACTION
                            ON DELETE NO ACTION;

                            GO
                        ";
												break;

										// VistaDB first creates ID as a plain int. It then adds
										// the primary key and the foreign key, and only in the
										// last batch alters ID into an IDENTITY column.
										case WebDatabaseType.VistaDB:
												queryString = @"
                            CREATE TABLE [Paragraph](
	                            [ID] [int] NOT NULL,
	                            [PageID] [int] NULL,
	                            [AreaName] [nvarchar](255) NULL,
	                            [OrderPosition] [int] NULL,
	                            [UniqueStoreID] [nvarchar](50) NULL);

                            GO

                            ALTER TABLE [Paragraph]
                            ADD CONSTRAINT [PK_Paragraph] PRIMARY KEY  
                            (
	                            [ID] ASC
                            ); 

                            GO

                            ALTER TABLE [Paragraph]   ADD  CONSTRAINT [fgn_key_paragraph_page] FOREIGN KEY([PageID])
                            REFERENCES [Page] ([ID])
                            ON UPDATE NO ACTION
                            ON DELETE NO ACTION;

                            GO

                            ALTER TABLE [Paragraph]
                            ALTER COLUMN [ID] INT NOT NULL IDENTITY (1, 1);

                            GO
                        ";
												break;

										default:
												throw new ArgumentOutOfRangeException();
								}


								// The GO lines divide the script into batches.
								// SplitSqlStatementsOnGO turns them into separate statements,
								// which run in order, so each constraint is added after its table
								// exists.
								this._webProject.DataQuerier.ExecuteNonQueryBatch(
									SqlDataQuerier
										.SplitSqlStatementsOnGO(queryString));
						}


				}



				/// <summary>
				/// Same shape as doCreateParagraphTable, with an extra ParagraphID column and a
				/// foreign key to Paragraph. It relies on doCreateParagraphTable having run first.
				/// </summary>
				private void doCreateParagraphColumnTable()
				{
						CancelHelper.CheckThrowCancel(this._cancelable, null);

						// Skipped entirely when ParagraphColumn is already present.
						if (!this._webProject.DataQuerier.ContainsTable("[ParagraphColumn]"))
						{
								string queryString = null;
								switch (this._webProject.DatabaseInformation.DatabaseType)
								{
										case WebDatabaseType.Jet:
												queryString = @"
                            CREATE TABLE [ParagraphColumn] (
	                            [ID] COUNTER,
	                            [PageID] LONG,
	                            [ParagraphID] LONG,
	                            [AreaName] TEXT(255),
	                            [OrderPosition] LONG,
	                            [UniqueStoreID] TEXT(50),
	                            CONSTRAINT [PrimaryKey] PRIMARY KEY ([ID])
                            )
                            GO

                            ALTER TABLE [ParagraphColumn]   ADD  CONSTRAINT [fgn_key_paragraphcolumn_page] FOREIGN KEY([PageID])
                            REFERENCES [Page] ([ID])
                            ON UPDATE NO ACTION
                            ON DELETE NO ACTION;

                            GO

                            ALTER TABLE [ParagraphColumn]   ADD  CONSTRAINT [fgn_key_paragraphcolumn_paragraph] FOREIGN KEY([ParagraphID])
                            REFERENCES [Paragraph] ([ID])
                            ON UPDATE NO ACTION
                            ON DELETE NO ACTION;

                            GO
                        ";
												break;

										case WebDatabaseType.SqlServer:
												queryString = @"
                            CREATE TABLE [dbo].[ParagraphColumn](
	                            [ID] [int] IDENTITY(1,1) NOT NULL,
	                            [PageID] [int] NULL,
	                            [ParagraphID] [int] NULL,
	                            [AreaName] [nvarchar](255) NULL,
	                            [OrderPosition] [int] NULL,
	                            [UniqueStoreID] [nvarchar](50) NULL
                             CONSTRAINT [PK_ParagraphColumn] PRIMARY KEY CLUSTERED 
                            (
	                            [ID] ASC
                            ) 
                            ) 
                            GO

                            ALTER TABLE [ParagraphColumn]   ADD  CONSTRAINT [fgn_key_paragraphcolumn_page] FOREIGN KEY([PageID])
                            REFERENCES [Page] ([ID])
                            ON UPDATE NO ACTION
                            ON DELETE NO ACTION;

                            GO

                            ALTER TABLE [ParagraphColumn]   ADD  CONSTRAINT [fgn_key_paragraphcolumn_paragraph] FOREIGN KEY([ParagraphID])
                            REFERENCES [Paragraph] ([ID])
                            ON UPDATE NO ACTION
                            ON DELETE NO ACTION;

                            GO
                        ";
												break;

										// As for Paragraph, VistaDB gets the IDENTITY on ID only
										// after both foreign keys are in place.
										case WebDatabaseType.VistaDB:
												queryString = @"
                            CREATE TABLE [ParagraphColumn](
	                            [ID] [int] NOT NULL,
	                            [PageID] [int] NULL,
	                            [ParagraphID] [int] NULL,
	                            [AreaName] [nvarchar](255) NULL,
	                            [OrderPosition] [int] NULL,
	                            [UniqueStoreID] [nvarchar](50) NULL);

                            GO

                            ALTER TABLE [ParagraphColumn]
                            ADD CONSTRAINT [PK_ParagraphColumn] PRIMARY KEY  
                            (
	                            [ID] ASC
                            ); 

                            GO

                            ALTER TABLE [ParagraphColumn]   ADD  CONSTRAINT [fgn_key_paragraphcolumn_page] FOREIGN KEY([PageID])
                            REFERENCES [Page] ([ID])
                            ON UPDATE NO ACTION
                            ON DELETE NO ACTION;

                            GO

                            ALTER TABLE [ParagraphColumn]   ADD  CONSTRAINT [fgn_key_paragraphcolumn_paragraph] FOREIGN KEY([ParagraphID])
                            REFERENCES [Paragraph] ([ID])
                            ON UPDATE NO ACTION
                            ON DELETE NO ACTION;

                            GO

                            ALTER TABLE [ParagraphColumn]
                            ALTER COLUMN [ID] INT NOT NULL IDENTITY (1, 1);

                            GO
                        ";
												break;

										default:
												throw new ArgumentOutOfRangeException();
								}


								this._webProject.DataQuerier.ExecuteNonQueryBatch(
									SqlDataQuerier
										.SplitSqlStatementsOnGO(queryString));
						}
				}


				/// <summary>
				/// Adds six columns to PageItem and one to Page. Each column is guarded by its own
				/// existence check and preceded by a cancel check, so an interrupted run resumes at
				/// the first missing column. It also moves the old UseInheritance values and then
				/// rebuilds the views.
				/// </summary>
				private void doCreatePageItemParagraphColumns()
				{
						CancelHelper.CheckThrowCancel(this._cancelable, null);

						#region Add columns to PageItem


						// ParagraphID gets a foreign key with ON DELETE CASCADE, so deleting a
						// Paragraph row also deletes the PageItem rows that reference it.
						if (!this._webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[ParagraphID]"))
						{
								string queryString = null;
								switch (this._webProject.DatabaseInformation.DatabaseType)
								{
										case WebDatabaseType.Jet:
										// All three supported database types share this script.
										// Any other type throws ArgumentOutOfRangeException.
										case WebDatabaseType.SqlServer:
										case WebDatabaseType.VistaDB:

												queryString = @"
                        ALTER TABLE [PageItem] ADD [ParagraphID] INTEGER
                        GO

                        ALTER TABLE [PageItem]   ADD  CONSTRAINT [fgn_key_pageitem_paragraph] FOREIGN KEY([ParagraphID])
                        REFERENCES [Paragraph] ([ID])
                        ON UPDATE CASCADE
                        ON DELETE CASCADE;

                        GO
                        ";
												break;

										default:
												throw new ArgumentOutOfRangeException();
								}
								this._webProject.DataQuerier.ExecuteNonQueryBatch(
									SqlDataQuerier
										.SplitSqlStatementsOnGO(queryString));
						}

						CancelHelper.CheckThrowCancel(this._cancelable, null);
						// The ParagraphColumn table must already exist here, because this column's
						// foreign key references it. It also cascades on update and delete.
						if (!this._webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[ParagraphColumnID]"))
						{
								string queryString = null;
								switch (this._webProject.DatabaseInformation.DatabaseType)
								{
										case WebDatabaseType.Jet:
										case WebDatabaseType.SqlServer:
										case WebDatabaseType.VistaDB:

												queryString = @"
                        ALTER TABLE [PageItem] ADD [ParagraphColumnID] INTEGER
                        GO

                        ALTER TABLE [PageItem]   ADD  CONSTRAINT [fgn_key_pageitem_paragraphcolumn] FOREIGN KEY([ParagraphColumnID])
                        REFERENCES [ParagraphColumn] ([ID])
                        ON UPDATE CASCADE
                        ON DELETE CASCADE;

                        GO
                        ";
												break;

										default:
												throw new ArgumentOutOfRangeException();
								}
								this._webProject.DataQuerier.ExecuteNonQueryBatch(
									SqlDataQuerier
										.SplitSqlStatementsOnGO(queryString));
						}

						CancelHelper.CheckThrowCancel(this._cancelable, null);
						// Unlike ParagraphID and ParagraphColumnID, this column and
						// WasCopiedFromPageItemID are plain integers with no foreign key.
						if (!this._webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[InheritedFromPageItemID]"))
						{
								string queryString = null;
								switch (this._webProject.DatabaseInformation.DatabaseType)
								{
										case WebDatabaseType.Jet:
										case WebDatabaseType.SqlServer:
										case WebDatabaseType.VistaDB:
												queryString = @"
                        ALTER TABLE [PageItem] ADD [InheritedFromPageItemID] INTEGER
                        GO
                        ";
												break;

										default:
												throw new ArgumentOutOfRangeException();
								}
								this._webProject.DataQuerier.ExecuteNonQueryBatch(
									SqlDataQuerier
										.SplitSqlStatementsOnGO(queryString));
						}

						CancelHelper.CheckThrowCancel(this._cancelable, null);
						if (!this._webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[WasCopiedFromPageItemID]"))
						{
								string queryString = null;
								switch (this._webProject.DatabaseInformation.DatabaseType)
								{
										case WebDatabaseType.Jet:
										case WebDatabaseType.SqlServer:
										case WebDatabaseType.VistaDB:
												queryString = @"
                        ALTER TABLE [PageItem] ADD [WasCopiedFromPageItemID] INTEGER
                        GO
                        ";
												break;

										default:
												throw new ArgumentOutOfRangeException();
								}
								this._webProject.DataQuerier.ExecuteNonQueryBatch(
									SqlDataQuerier
										.SplitSqlStatementsOnGO(queryString));
						}

						CancelHelper.CheckThrowCancel(this._cancelable, null);
						// Added before the UseInheritance copy below, which writes into
						// UseInheritanceToChildren and needs both BIT columns to exist.
						if (!this._webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[UseInheritanceFromParent]"))
						{
								string queryString = null;
								switch (this._webProject.DatabaseInformation.DatabaseType)
								{
										case WebDatabaseType.Jet:
										case WebDatabaseType.SqlServer:
										case WebDatabaseType.VistaDB:

												queryString = @"
                        ALTER TABLE [PageItem] ADD [UseInheritanceFromParent] BIT
                        GO
                        ";
												break;

										default:
												throw new ArgumentOutOfRangeException();
								}
								this._webProject.DataQuerier.ExecuteNonQueryBatch(
									SqlDataQuerier
										.SplitSqlStatementsOnGO(queryString));
						}

						CancelHelper.CheckThrowCancel(this._cancelable, null);
						if (!this._webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[UseInheritanceToChildren]"))
						{
								string queryString = null;
								switch (this._webProject.DatabaseInformation.DatabaseType)
								{
										case WebDatabaseType.Jet:
										case WebDatabaseType.SqlServer:
										case WebDatabaseType.VistaDB:

												queryString = @"
                        ALTER TABLE [PageItem] ADD [UseInheritanceToChildren] BIT
                        GO
                        ";
												break;

										default:
												throw new ArgumentOutOfRangeException();
								}
								this._webProject.DataQuerier.ExecuteNonQueryBatch(
									SqlDataQuerier
										.SplitSqlStatementsOnGO(queryString));
						}

						CancelHelper.CheckThrowCancel(this._cancelable, null);

						// UseInheritance is replaced by the two columns above. It passed an item on to the
						// subpages and no item was a copy yet, so its values go into UseInheritanceToChildren.
						if (this._webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[UseInheritance]"))
						{
								// The copy must run before the drop, or the old values are lost.
								// Once the column is dropped, the guard above is false, so the
								// move happens only once.
								this._webProject.DataQuerier.ExecuteNonQuery("UPDATE [PageItem] SET [UseInheritanceToChildren] = [UseInheritance]");
								this._webProject.DataQuerier.DropTableColumn("[PageItem]", "[UseInheritance]");
						}


						#endregion


						#region Add columns to Page

						CancelHelper.CheckThrowCancel(this._cancelable, null);

						// The only Page column added by this upgrade.
						if (!this._webProject.DataQuerier.ContainsTableColumn("[Page]", "[PageItemInheritanceRootPageID]"))
						{
								string queryString = null;
								switch (this._webProject.DatabaseInformation.DatabaseType)
								{
										case WebDatabaseType.Jet:
										case WebDatabaseType.SqlServer:
										case WebDatabaseType.VistaDB:
												queryString = @"
                        ALTER TABLE [Page] ADD [PageItemInheritanceRootPageID] INTEGER
                        GO
                        ";
												break;

										default:
												throw new ArgumentOutOfRangeException();
								}
								this._webProject.DataQuerier.ExecuteNonQueryBatch(
									SqlDataQuerier
										.SplitSqlStatementsOnGO(queryString));
						}


						#endregion

						// Runs after every table and column above exists, so the views are
						// recreated against the upgraded schema. The other constructor arguments
						// are passed as null.
						new WebProjectUpgradeHelper(null, this._webProject, this._cancelable, null).CreateViews();



				}


				/// <summary>
				/// Must run after CreateParagraphTables, because DoConvertPageItem writes
				/// ParagraphID and ParagraphColumnID and stores new Paragraph and ParagraphColumn
				/// rows. Articles are converted first, then databases, and both include inactive
				/// items.
				/// </summary>
				public void ConvertPageItems()
				{
						CancelHelper.CheckThrowCancel(this._cancelable, null);

						var all1 = this._webProject.PageItemManager.GetAllArticles(PageItemRetrieveActiveMode.ActiveAndInactive);

						// A null result is treated as nothing to convert rather than as an error.
						if (all1 != null)
						{
								int count = 0;
								foreach (var item in all1)
								{
										count++;

										// Checks for cancel on every 20th item only, at counts 20,
										// 40 and so on. With 19 items, only the checks before the
										// loop apply.
										if (count % 20 == 0)
										{
												CancelHelper.CheckThrowCancel(this._cancelable, null);
										}

										DoConvertPageItem(item);
								}
						}


						CancelHelper.CheckThrowCancel(this._cancelable, null);


						var all2 = this._webProject.PageItemManager.GetAllDatabases(PageItemRetrieveActiveMode.ActiveAndInactive);

						if (all2 != null)
						{
								int count = 0;
								foreach (var item in all2)
								{
										count++;

										if (count % 20 == 0)
										{
												CancelHelper.CheckThrowCancel(this._cancelable, null);
										}

										DoConvertPageItem(item);
								}
						}
				}


				/// <summary>
				/// Treats an id of zero or below as missing. A new paragraph and a new column copy
				/// the item's page, area and order position, and are stored before their ID is read
				/// into the item. An item that already has both ids is not written at all, so
				/// running the conversion again changes nothing for it.
				/// </summary>
				internal static void DoConvertPageItem(WebPageItem pageItem)
				{

						bool anyChange = false;

						if (pageItem.ParagraphID <= 0)
						{
								var par = new WebParagraph(pageItem.WebProject) { 
										PageID = pageItem.PageID, 
										AreaName = pageItem.AreaName,
										OrderPosition = pageItem.OrderPosition
								};
								par.Store();
								// Read only after Store, so the item receives the id of the row
								// that was just saved.
								pageItem.ParagraphID = par.ID;
								anyChange = true;
						}

						if (pageItem.ParagraphColumnID <= 0)
						{
								// Uses pageItem.ParagraphID, which the block above may have just
								// set. If an item already had a paragraph but no column, the new
								// column joins that existing paragraph.
								var parCol = new WebParagraphColumn(pageItem.WebProject)
								{
										ParagraphID = pageItem.ParagraphID,
										PageID = pageItem.PageID,
										AreaName = pageItem.AreaName,
										OrderPosition = pageItem.OrderPosition
								};
								parCol.Store();
								pageItem.ParagraphColumnID = parCol.ID;
								anyChange = true;
						}

						// One Store saves both new ids together, and none is done when neither id
						// was missing.
						if (anyChange)
						{
								pageItem.Store();
						}
				}
		}
}
