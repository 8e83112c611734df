/*
 * Adds the Paragraph and ParagraphColumn tables and new PageItem and Page columns to a web
 * project's database during upgrade, then gives existing page items a paragraph and a paragraph
 * column. Each schema step first asks the data querier whether its table or column is already
 * there and skips it if so, so a rerun only adds what is missing. The SQL is chosen per database
 * type, split on GO lines and run as a batch. ConvertPageItems stores paragraph rows and writes
 * ParagraphID and ParagraphColumnID, so it depends on CreateParagraphTables having run first.
 */
using System;
using System.Data.SqlClient;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Data.Base;
using SqlServerQuerier = Ralvenor.VoyagerLibrary.Data.Sql.AdoNetSqlQuerier;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Paragraphs;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.ProjectStorage;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV11
{
    #region Class ParagraphUpgradeHelper

    /// <summary>
    /// Holds one project and one cancel token for a whole upgrade pass; both are used by every
    /// instance method.
    /// </summary>
    internal sealed class ParagraphUpgradeHelper
    {
        /// <summary>
        /// Checked with CancelHelper.CheckThrowCancel before each schema step and every 20th
        /// converted item.
        /// </summary>
        private readonly Cancelable _cancelable;
        private readonly WebProject _webProject;

        /// <summary>
        /// Stores both arguments as given; there is no null check here.
        /// </summary>
        public ParagraphUpgradeHelper(WebProject webProject, Cancelable cancelable)
        {
            _webProject = webProject;
            _cancelable = cancelable;
        }

        /// <summary>
        /// The order is required: ParagraphColumn has a foreign key to Paragraph, and the PageItem
        /// columns added last have foreign keys to both tables.
        /// </summary>
        public void CreateParagraphTables()
        {
            doCreateParagraphTable();
            doCreateParagraphColumnTable();
            doCreatePageItemParagraphColumns();
        }

        private void doCreateParagraphTable()
        {
            // Checked before any query, so a cancelled upgrade runs no SQL in this step.
            CancelHelper.CheckThrowCancel(_cancelable);

            // Only the table's presence is tested; if the table exists, none of the constraints
            // below are added, even if they are missing.
            if (_webProject.DataQuerier.ContainsTable("[Paragraph]") == false)
            {
                string sqlStatement;
                // The SQL dialect differs per database type; an unknown type throws before any
                // statement is run.
                switch (_webProject.DatabaseInformation.DatabaseType)
                {
                    case WebDatabaseType.AccessMdb:
                        // Access form: COUNTER gives the auto-numbered ID, and the primary key is
                        // declared inline.
                        sqlStatement = @"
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

                    case WebDatabaseType.SqlServer:
                        // SQL Server form: ID is an IDENTITY(1,1) column with a clustered primary
                        // key declared inline.
                        sqlStatement = @"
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

                    case WebDatabaseType.VistaDB:
                        // VistaDB form: the table is created with a plain int ID, the primary and
                        // foreign keys are added by separate statements, and ID is made
                        // IDENTITY(1,1) only in the last statement.
                        sqlStatement = @"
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
                // The script is cut into separate statements at each GO line, and the pieces are
                // run in order as one batch.
                _webProject.DataQuerier.ExecuteNonQueryBatch(SqlServerQuerier.SplitSqlStatementsOnGO(sqlStatement));
            }
        }

        /// <summary>
        /// Same pattern as the Paragraph table, with a second foreign key from ParagraphID to
        /// Paragraph.ID, so the Paragraph table must already exist.
        /// </summary>
        private void doCreateParagraphColumnTable()
        {
            CancelHelper.CheckThrowCancel(_cancelable);

            if (_webProject.DataQuerier.ContainsTable("[ParagraphColumn]") == false)
            {
                string sqlStatement;
                switch (_webProject.DatabaseInformation.DatabaseType)
                {
                    case WebDatabaseType.AccessMdb:
                        sqlStatement = @"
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
                        sqlStatement = @"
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

                    case WebDatabaseType.VistaDB:
                        // VistaDB again adds the keys in separate statements and makes ID an
                        // identity column last.
                        sqlStatement = @"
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
                _webProject.DataQuerier.ExecuteNonQueryBatch(SqlServerQuerier.SplitSqlStatementsOnGO(sqlStatement));
            }
        }

        /// <summary>
        /// Adds each PageItem column and the Page column in its own guarded step, moves the old
        /// inheritance flag, and then recreates the views.
        /// </summary>
        private void doCreatePageItemParagraphColumns()
        {
            CancelHelper.CheckThrowCancel(_cancelable);

            // Tests for the column, not the constraint: if ParagraphID already exists, its foreign
            // key is not added.
            if (_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[ParagraphID]") == false)
            {
                string sqlStatement;
                switch (_webProject.DatabaseInformation.DatabaseType)
                {
                    // All three database types share one script here; any other type still throws.
                    case WebDatabaseType.AccessMdb:
                    case WebDatabaseType.SqlServer:
                    case WebDatabaseType.VistaDB:

                        // The cascade means deleting a Paragraph row deletes its page items, and
                        // changing a Paragraph ID updates the items that point to it.
                        sqlStatement = @"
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
                _webProject.DataQuerier.ExecuteNonQueryBatch(SqlServerQuerier.SplitSqlStatementsOnGO(sqlStatement));
            }


            CancelHelper.CheckThrowCancel(_cancelable);

            // Same as ParagraphID, but the cascading foreign key points to ParagraphColumn.
            if (_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[ParagraphColumnID]") == false)
            {
                string sqlStatement;
                switch (_webProject.DatabaseInformation.DatabaseType)
                {
                    case WebDatabaseType.AccessMdb:
                    case WebDatabaseType.SqlServer:
                    case WebDatabaseType.VistaDB:

                        sqlStatement = @"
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
                _webProject.DataQuerier.ExecuteNonQueryBatch(SqlServerQuerier.SplitSqlStatementsOnGO(sqlStatement));
            }


            CancelHelper.CheckThrowCancel(_cancelable);

            // A plain integer column with no foreign key constraint.
            if (_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[InheritedFromPageItemID]") == false)
            {
                string sqlStatement;
                switch (_webProject.DatabaseInformation.DatabaseType)
                {
                    case WebDatabaseType.AccessMdb:
                    case WebDatabaseType.SqlServer:
                    case WebDatabaseType.VistaDB:

                        sqlStatement = @"
                        ALTER TABLE [PageItem] ADD [InheritedFromPageItemID] INTEGER
                        GO
                        ";
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
                _webProject.DataQuerier.ExecuteNonQueryBatch(SqlServerQuerier.SplitSqlStatementsOnGO(sqlStatement));
            }


            CancelHelper.CheckThrowCancel(_cancelable);

            // Also added as a plain integer with no constraint.
            if (_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[WasCopiedFromPageItemID]") == false)
            {
                string sqlStatement;
                switch (_webProject.DatabaseInformation.DatabaseType)
                {
                    case WebDatabaseType.AccessMdb:
                    case WebDatabaseType.SqlServer:
                    case WebDatabaseType.VistaDB:

                        sqlStatement = @"
                        ALTER TABLE [PageItem] ADD [WasCopiedFromPageItemID] INTEGER
                        GO
                        ";
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
                _webProject.DataQuerier.ExecuteNonQueryBatch(SqlServerQuerier.SplitSqlStatementsOnGO(sqlStatement));
            }


            CancelHelper.CheckThrowCancel(_cancelable);

            // Added as a BIT column; this must exist before the old UseInheritance value is copied
            // into UseInheritanceToChildren below.
            if (_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[UseInheritanceFromParent]") == false)
            {
                string sqlStatement;
                switch (_webProject.DatabaseInformation.DatabaseType)
                {
                    case WebDatabaseType.AccessMdb:
                    case WebDatabaseType.SqlServer:
                    case WebDatabaseType.VistaDB:

                        sqlStatement = @"
                        ALTER TABLE [PageItem] ADD [UseInheritanceFromParent] BIT
                        GO
                        ";
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
                _webProject.DataQuerier.ExecuteNonQueryBatch(SqlServerQuerier.SplitSqlStatementsOnGO(sqlStatement));
            }


            CancelHelper.CheckThrowCancel(_cancelable);

            if (_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[UseInheritanceToChildren]") == false)
            {
                string sqlStatement;
                switch (_webProject.DatabaseInformation.DatabaseType)
                {
                    case WebDatabaseType.AccessMdb:
                    case WebDatabaseType.SqlServer:
                    case WebDatabaseType.VistaDB:

                        sqlStatement = @"
                        ALTER TABLE [PageItem] ADD [UseInheritanceToChildren] BIT
                        GO
                        ";
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
                _webProject.DataQuerier.ExecuteNonQueryBatch(SqlServerQuerier.SplitSqlStatementsOnGO(sqlStatement));
            }


            CancelHelper.CheckThrowCancel(_cancelable);

            // The old single inheritance flag passed an item on to the subpages; no item was a
            // copy yet, so it is copied into UseInheritanceToChildren only, then dropped. The drop
            // happens only if the column still exists, so a rerun does nothing here.
            if (_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[UseInheritance]"))
            {
                // The UPDATE has no WHERE clause, so it sets every row, and it must run before the
                // drop or the old values are lost.
                _webProject.DataQuerier.ExecuteNonQueryBatch(SqlServerQuerier.SplitSqlStatementsOnGO(
                    "UPDATE [PageItem] SET [UseInheritanceToChildren] = [UseInheritance]"));
                _webProject.DataQuerier.DropTableColumn("[PageItem]", "[UseInheritance]");
            }


            CancelHelper.CheckThrowCancel(_cancelable);

            // Adds a column to the Page table, not PageItem; it is a plain integer with no foreign
            // key.
            if (_webProject.DataQuerier.ContainsTableColumn("[Page]", "[PageItemInheritanceRootPageID]") == false)
            {
                string sqlStatement;
                switch (_webProject.DatabaseInformation.DatabaseType)
                {
                    case WebDatabaseType.AccessMdb:
                    case WebDatabaseType.SqlServer:
                    case WebDatabaseType.VistaDB:

                        sqlStatement = @"
                        ALTER TABLE [Page] ADD [PageItemInheritanceRootPageID] INTEGER
                        GO
                        ";
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
                _webProject.DataQuerier.ExecuteNonQueryBatch(SqlServerQuerier.SplitSqlStatementsOnGO(sqlStatement));
            }


            // This runs on every call, even when no table or column was added above, and only
            // after all the schema changes.
            WebProjectUpgradeHelper webProjectUpgradeHelper = new WebProjectUpgradeHelper(null, _webProject, _cancelable, null);
            webProjectUpgradeHelper.CreateViews();
        }


        /// <summary>
        /// Converts articles first and then databases, including inactive items; a null list is
        /// skipped.
        /// </summary>
        public void ConvertPageItems()
        {
            CancelHelper.CheckThrowCancel(_cancelable);

            var articles = _webProject.PageItemManager.GetAllArticles(PageItemRetrieveActiveMode.ActiveAndInactive);
            if (articles != null)
            {
                int i = 0;
                foreach (var article in articles)
                {
                    // Because i is incremented first, the check runs at the 20th, 40th, … item; a
                    // list of 19 items gets only the checks made before and after its loop.
                    if ((++i % 20) == 0)
                    {
                        CancelHelper.CheckThrowCancel(_cancelable);
                    }
                    DoConvertPageItem(article);
                }
            }

            CancelHelper.CheckThrowCancel(_cancelable);

            var databases = _webProject.PageItemManager.GetAllDatabases(PageItemRetrieveActiveMode.ActiveAndInactive);
            if (databases != null)
            {
                int i = 0;
                foreach (var database in databases)
                {
                    if ((++i % 20) == 0)
                    {
                        CancelHelper.CheckThrowCancel(_cancelable);
                    }
                    DoConvertPageItem(database);
                }
            }
        }

        /// <summary>
        /// A ParagraphID or ParagraphColumnID of zero or less counts as missing. Each missing link
        /// gets a new row that copies PageID, AreaName and OrderPosition, and the item is stored
        /// only if a link was added. For example, ParagraphID 7 with ParagraphColumnID 0 creates
        /// one column with ParagraphID 7.
        /// </summary>
        internal static void DoConvertPageItem(WebPageItem pageItem)
        {
            bool changed = false;

            if (pageItem.ParagraphID <= 0)
            {
                WebParagraph paragraph = new WebParagraph(pageItem.WebProject);
                paragraph.PageID = pageItem.PageID;
                paragraph.AreaName = pageItem.AreaName;
                paragraph.OrderPosition = pageItem.OrderPosition;
                // The paragraph's ID is read only after Store, because it comes from the inserted
                // row.
                paragraph.Store();

                pageItem.ParagraphID = paragraph.ID;
                changed = true;
            }

            if (pageItem.ParagraphColumnID <= 0)
            {
                WebParagraphColumn paragraphColumn = new WebParagraphColumn(pageItem.WebProject);
                // Uses the item's ParagraphID, which may have just been set above, so a new column
                // links to the new paragraph.
                paragraphColumn.ParagraphID = pageItem.ParagraphID;
                paragraphColumn.PageID = pageItem.PageID;
                paragraphColumn.AreaName = pageItem.AreaName;
                paragraphColumn.OrderPosition = pageItem.OrderPosition;
                paragraphColumn.Store();

                pageItem.ParagraphColumnID = paragraphColumn.ID;
                changed = true;
            }

            // Items that already have both links are not written, so a rerun changes nothing for
            // them.
            if (changed)
            {
                pageItem.Store();
            }
        }
    }

    #endregion
}
