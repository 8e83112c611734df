/*
 * Brings one web project's database and settings from whatever version it stores, which must be at
 * least 47, up to version 194, one numbered step per round. UpgradeDatabase asks doUpgradeDatabase
 * to run the next step. That method finds the private method named performUpdateToVersionN by
 * reflection, runs it, and the new version is stored right away, so an interrupted run resumes
 * from the last finished step. Before and after the numbered steps, the performOneTimeUpdate hooks
 * replay a few checks for each major release. DbExceptions are counted per version and per pass,
 * so a failing step is retried a bounded number of times before the exception goes to the caller.
 * A static instance counter lets only the first live converter check the project and run the
 * upgrade.
 */
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12.ArticleHeadlineConverter;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Xml;
using Ralvenor.VoyagerLibrary.Common;
using Ralvenor.VoyagerLibrary.Common.IO;
using Ralvenor.VoyagerLibrary.Data;
using Ralvenor.VoyagerLibrary.Data.Base;
using Ralvenor.VoyagerLibrary.Data.Caching;
using Ralvenor.VoyagerLibrary.Data.Common;
using Ralvenor.VoyagerLibrary.Logging;
using Ralvenor.VoyagerLibrary.Tools.Storage;
using ZetaLongPaths;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.BackupAndRestore.Backup;
using NorvoFen.LegacyRuntimeBusinessLogic.Properties;
using NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Flavoring;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Downloading;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.HeaderInformation;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Snapshots;
using NorvoFen.LegacyRuntimeBusinessLogic.TemplateWebbingConnection;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV09;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV10;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV11;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12.DefaultHtmlForHeadersConverter;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12.DiscreteArticleConverters;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12.HeaderConverter;
using NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core.FromV12.PageHeadlineConverter;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Files;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Forms;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Images;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Articles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.PageItems.Common;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Paragraphs;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Import;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Projects.Preparing;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.UserManagement;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Upgrading.Web.Core {
	/// <summary>
	/// Callers create one converter per project, call UpgradeDatabase and dispose it. Dispose
	/// stores the general settings if any work ran, and it gives back the slot counted in
	/// _instanceCount. Several step methods call other step methods directly, so one numbered step
	/// may replay the schema changes of much older versions.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude=true)] 
    public sealed class WebProjectUpgradeConverter : IDisposable {

        /// <summary>
        /// Last database version of each earlier major release. MajorUpgradeFromVersion and
        /// IsMajorVersionUpgrade sort the starting version into ranges with them: 126 or below
        /// gives 9, 127 to 142 gives 10, 143 to 170 gives 11, and anything above gives 12.
        /// </summary>
        private const int LatestVersion9DBVersion = 126;
        /// <summary>
        /// Upper bound of the version 10 range. A project that started at 142 reports 10, and one
        /// that started at 143 reports 11.
        /// </summary>
        private const int LatestVersion10DBVersion = 142;
        /// <summary>
        /// Upper bound of the version 11 range. IsMajorVersionUpgrade is true for any starting
        /// version at or below it.
        /// </summary>
        private const int LatestVersion11DBVersion = 170;
        /// <summary>
        /// Target version. checkNeedUpgradeDatabase reports work while the stored version is below
        /// it and throws when the stored version is above it. doUpgradeDatabase looks up step
        /// methods up to this number, so raising it needs a matching performUpdateToVersionN
        /// method.
        /// </summary>
        private const int LatestDatabaseVersion = 194;
        /// <summary>
        /// Maximum number of outer passes in UpgradeDatabase. A pass is repeated only when
        /// DbExceptions were counted during it.
        /// </summary>
        private const int MaxLoopRetryCount = 4;
        /// <summary>
        /// A step that fails more often than this, counted by the version it upgrades from, lets
        /// its exception through. The fifth failure while upgrading from 180 is rethrown.
        /// </summary>
        private const int MaxErrorCountPerVersion = 4;
        /// <summary>
        /// Maximum number of handled DbExceptions within one outer pass. UpgradeDatabase resets
        /// _totalErrorCount to zero at the start of each pass.
        /// </summary>
        private const int MaxTotalErrorCount = 20;

        /// <summary>
        /// Static, so it is shared by every converter in the process. The constructor increments it
        /// and Dispose decrements it once. The constructor checks and UpgradeDatabase work only
        /// while it is at most 1.
        /// </summary>
        private static int _instanceCount;

        /// <summary>
        /// Failure counts keyed by currentDatabaseVersion at the moment of failure, which is the
        /// version being upgraded from. The dictionary is never cleared, so the per-version limit
        /// covers every pass of this instance.
        /// </summary>
        private readonly Dictionary<int, int> _errorCounts = new Dictionary<int, int>();
        /// <summary>
        /// Handed to LocalLayoutDefaultHtmlAdjuster in step 175. It lives as long as the converter,
        /// so whatever that adjuster stores stays available if step 175 runs again, for example
        /// through step 192.
        /// </summary>
        private readonly PersistentInMemoryPairStorage _converterScopeStorage = new PersistentInMemoryPairStorage();
        /// <summary>
        /// Set only by the first instance in the constructor and left at -1 otherwise.
        /// currentDatabaseVersion moves forward during the upgrade, but this field keeps the
        /// starting point. performOneTimeUpdateBeforeV10, IsMajorVersionUpgrade and
        /// MajorUpgradeFromVersion depend on it.
        /// </summary>
        private readonly int _initialDatabaseVersion = -1;
        /// <summary>
        /// When true, the one-time hooks run even if neither the database version nor the program
        /// version asks for an upgrade.
        /// </summary>
        private readonly bool _force;
        private readonly IRuntimeBusinessLogicHost _host;
        private readonly string _originalWebProjectFolderPath;
        /// <summary>
        /// Cancellation and progress object. It is passed to most helpers, and UpgradeDatabase
        /// checks it before each step.
        /// </summary>
        private readonly Cancelable _progress;
        /// <summary>
        /// May be null, in which case step 190 skips the layout download check.
        /// </summary>
        private readonly ILayoutDownloadProcessImplementer _layoutDownloader;
        /// <summary>
        /// May be null. performOneTimeUpdateAfterV11 checks it before logging a warning.
        /// </summary>
        private readonly IUpgradeInfoSink _upgradeInfoSink;
        private readonly WebProject _webProject;
        /// <summary>
        /// Set by step 142 and consumed and cleared by step 167. The form script URLs are adjusted
        /// only when both steps run in this same converter, 142 first.
        /// </summary>
        private bool _mustAdjustFormMultilineHeight;
        /// <summary>
        /// Shared guard so that ArticleFieldsAdjuster runs at most once across steps 163, 164 and
        /// performOneTimeUpdateAfterV11. Step 191 calls the adjuster without checking this guard.
        /// </summary>
        private bool _didAdjustFields;
        /// <summary>
        /// Set whenever a hook or step runs. Dispose then stores SettingsGeneral.
        /// </summary>
        private bool _anythingDone;
        private bool _disposed;
        /// <summary>
        /// Makes sure _instanceCount is decremented only once, even if both Dispose and the
        /// finalizer run.
        /// </summary>
        private bool _needDecInstanceCount;
        /// <summary>
        /// Counts DbExceptions handled by handleGlobalDBException in the current pass. A step
        /// counts as done only if this count did not rise while it ran. Any non-zero value at the
        /// end of a pass starts another pass.
        /// </summary>
        private int _totalErrorCount;
        /// <summary>
        /// Set when a step returns null, which is what every void step yields through reflection,
        /// or when it returns true. It is never reset, so the after hooks run in every later pass
        /// as well.
        /// </summary>
        private bool _wantPerformOneTimeUpdateAfter;

        /// <summary>
        /// For non-widget projects, the layout download check of step 190 runs before any numbered
        /// step.
        /// </summary>
        private void performOneTimeUpdateBeforeV12() {
        	if (! _webProject.IsWidgetWebProject) {
    	        performUpdateToVersion190();
        	}
        }
        
        /// <summary>
        /// Runs the step 190 check again after the numbered steps. Step 190 returns true, so
        /// reaching it during the upgrade also makes UpgradeDatabase call this hook.
        /// </summary>
        private void performOneTimeUpdateAfterV12() {
        	if (! _webProject.IsWidgetWebProject) {
    	        performUpdateToVersion190();
        	}
        }

        #region Versions 9 to 12

        /// <summary>
        /// Invoked by name from doUpgradeDatabase and called directly by step 192, so the name must
        /// keep the performUpdateToVersionN form. The configuration file and DefaultHtml usages are
        /// adjusted first. Paragraph tables and page hierarchy paths come next, then the headline,
        /// header, standard and news article converters, and finally the attribute flags. Returning
        /// false means this step does not ask for the after hooks.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion175() {
            new ConfigurationFileVersionUpdater(_host, _webProject).Update();

            //convert all usages of the DefaultHtml attributes to classes based system.
        	new LocalLayoutDefaultHtmlAdjuster(_host, _webProject, _progress, _converterScopeStorage).Adjust();
            // Paragraph tables are created again by many steps (145, 162, 165, 170, 172, 174, 176,
            // 177, 183, 193), so this call is one of several.
            new ParagraphUpgradeHelper(_webProject, _progress).CreateParagraphTables();
            new FromV12.WebProjectUpgradeHelper(_webProject, _progress).RecalculateAllPageHierachyPaths();
            //upgrade all structured page headlines and articles
            new PageHeadlineCreator(_host, _webProject, _progress).CreateHeadlineArticles();
            new ArticleHeadlineLevelChanger(_host, _webProject, _progress).ProcessArticles();
            new UeberschriftArticleConverter(_host, _webProject, _progress).ConvertUeberschriftArticles();
            // Called with false here. Step 194 calls the same converter with true.
            new MainHeaderArticleConverter(_host, _webProject, _progress).ConvertHeaders(false);
            new StandardArticleConverter(_host, _webProject, _progress).ConvertStandardArticles();
            new NewsArticleConverter(_host, _webProject, _progress).ConvertNewsArticles();

            new WebProjectAttributFlagsChanger(_host, _webProject).Adjust();
            
			return false;
        }

        /// <summary>
        /// Only recreates the paragraph tables. Returning false adds no request for the after
        /// hooks.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion176() {
            new ParagraphUpgradeHelper(_webProject, _progress).CreateParagraphTables();
        	return false;
        }

        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion177() {
            new ParagraphUpgradeHelper(_webProject, _progress).CreateParagraphTables();
        	return false;
        }

        /// <summary>
        /// Runs only when [AssetCategory] lacks [IsSelectable]. After adding the column it makes
        /// sure at least one image category is selectable, so a later run, when the column exists,
        /// changes nothing.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion178() {
            if (! _webProject.DataQuerier.ContainsTableColumn("[AssetCategory]", "[IsSelectable]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [AssetCategory] \r\n" +
                                                        "					ADD [IsSelectable] BIT");

                // make sure there is at least one selectable asset category
                WebAssetCategoryCollection categories = _webProject.AssetManager.GetAssetCategoriesByType(AssetType.Image);
                // No image category at all: a selectable one is created, named from the SR_Images
                // resource.
                if (categories.Count <= 0) {
                    WebAssetCategory category = new WebAssetCategory(_webProject) {
                                                                                      Type = AssetType.Image,
                                                                                      Name = Properties.Resources.SR_Images,
                                                                                      IsSelectable = true
                                                                                  };
                    category.Store();
                }
                else if (! categories.Any(delegate(WebAssetCategory cat) { return cat.IsSelectable; })) {
                    // The auto-imported image category is left out when choosing which existing
                    // category to make selectable.
                    WebAssetCategory autoCategory = _webProject.AssetManager.GetImageAssetAutoImportedCategory(StoreInformation.All);
                    bool found = false;
                    // The first category that is not the auto-imported one becomes selectable and
                    // the search stops. With categories [AutoImport, Photos, Logos], none
                    // selectable, Photos is marked and stored.
                    foreach (WebAssetCategory category in categories)
                        if (category.ID != autoCategory.ID) {
                            category.IsSelectable = true;
                            category.Store();
                            found = true;
                            break;
                        }
                    // Only the auto-imported category exists, so a new selectable category is
                    // created instead.
                    if (! found) {
                        WebAssetCategory category = new WebAssetCategory(_webProject) {
                                                                                          Type = AssetType.Image,
                                                                                          Name = Properties.Resources.SR_Images,
                                                                                          IsSelectable = true
                                                                                      };
                        category.Store();
                    }
                }
            }
				
			return false;
        }

        /// <summary>
        /// Runs steps 178 and 180 first. Both check for their columns, so replaying them adds only
        /// what is missing. It then adds the [Asset] file-name and size columns that are missing.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion179() {
        	performUpdateToVersion178();
        	performUpdateToVersion180();
        	
            if (! _webProject.DataQuerier.ContainsTableColumn("[Asset]", "[FoundationFilePath]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] ADD [FoundationFilePath] $(text)(255)");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[Asset]", "[OriginalFileName]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] ADD [OriginalFileName] $(text)(255)");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[Asset]", "[WorkingCopyFileName]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] ADD [WorkingCopyFileName] $(text)(255)");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[Asset]", "[VisualWorkingCopyOutputFileName]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] ADD [VisualWorkingCopyOutputFileName] $(text)(255)");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[Asset]", "[VisualOutputFileNamePrefix]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] ADD [VisualOutputFileNamePrefix] $(text)(255)");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[Asset]", "[VisualContentCopyOutputFileName]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] ADD [VisualContentCopyOutputFileName] $(text)(255)");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[Asset]", "[ContentCopyWidth]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] ADD [ContentCopyWidth] int");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[Asset]", "[ContentCopyHeight]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] ADD [ContentCopyHeight] int");
            }

            // Each image asset is prepared after the column additions above have run. Steps 187
            // and 171 repeat this loop.
            IEnumerable<WebImageAsset> theImages = _webProject.AssetManager.GetAllImageAssets();
            foreach (WebImageAsset imageAsset in theImages) {
                ImageUpgradeHelper ImageUpgradeHelper = new ImageUpgradeHelper(imageAsset, _progress);

                ImageUpgradeHelper.EnsureImagePrepared();
            }

			return false;
        }
        
        /// <summary>
        /// Adds template and subtype columns to both job tables. Each column is added only if
        /// missing, so step 179 can replay this step.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion180() {
            if (! _webProject.DataQuerier.ContainsTableColumn("[RenderFileOperationJob]", "[TemplateID]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [RenderFileOperationJob] ADD [TemplateID] int");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[RenderFileOperationJob]", "[TemplateString]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [RenderFileOperationJob] ADD [TemplateString] $(text)(255)");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[RenderFileOperationJob]", "[OriginalSubType]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [RenderFileOperationJob] ADD [OriginalSubType] int");
            }

            if (! _webProject.DataQuerier.ContainsTableColumn("[PublishFileOperationJob]", "[TemplateID]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [PublishFileOperationJob] ADD [TemplateID] int");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[PublishFileOperationJob]", "[TemplateString]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [PublishFileOperationJob] ADD [TemplateString] $(text)(255)");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[PublishFileOperationJob]", "[OriginalSubType]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [PublishFileOperationJob] ADD [OriginalSubType] int");
            }

			return false;
        }

        /// <summary>
        /// Replays step 179 in full, including 178, 180 and image preparation for every image
        /// asset.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion181() {
        	performUpdateToVersion179();
			return false;
        }

        /// <summary>
        /// Replays step 121, which adds RSS and inline-editing columns to the style tables if they
        /// are missing.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion182() {
            performUpdateToVersion121();
			return false;
        }

        /// <summary>
        /// Page items are converted into paragraphs after the paragraph tables exist, then teasers,
        /// area names and attribute values are converted. Returning true asks for the after hooks.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion183() {
        	new ParagraphUpgradeHelper(_webProject, _progress).CreateParagraphTables();
        	new ParagraphUpgradeHelper(_webProject, _progress).ConvertPageItems();
            new TeaserConverter(_host, _webProject, _progress).ConvertTeaser();

        	// need to change area names WebShop->WebArticleOverview and Database->WebDatabaseOverview.
        	new AreaNameChanger(_webProject, _progress).ChangeAll();
        	// convert all values ending with _droplist to _listbox.
        	new AttributeValueCasingConverter(_host, _webProject).Convert();
        	
        	return true;
        }

        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion184() {
			
			// The inserter's result is returned as is, so whether the after hooks are asked for
			// depends on it.
			bool workResult = new IntelligentIncludeInserter().Insert(_webProject);

        	return workResult;
        }

        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion185() {
			
			// Replays step 121 again.
			performUpdateToVersion121();
        	return false;
        }

        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion186() {
			// Removes empty paragraphs and columns through ParagraphDeletionController.
			ParagraphDeletionController.DeleteAllEmptyParagraphsAndColumns(_webProject);

			return false;
        }

        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion187() {
			
            // Prepares every image asset again, the same loop as in steps 179 and 171.
            IEnumerable<WebImageAsset> theImages = _webProject.AssetManager.GetAllImageAssets();
            foreach (WebImageAsset imageAsset in theImages) {
                ImageUpgradeHelper ImageUpgradeHelper = new ImageUpgradeHelper(imageAsset, _progress);

                ImageUpgradeHelper.EnsureImagePrepared();
            }
            
        	return false;
        }

        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion188() {
			
        	// need to change area names WebShop->WebArticleOverview and Database->WebDatabaseOverview.
        	new AreaNameChanger(_webProject, _progress).ChangeAll();
        	
        	// convert all values ending with _droplist to _listbox.
        	new AttributeValueCasingConverter(_host, _webProject).Convert();
        	
        	return true;
        }

        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion189() {
			
        	// Turns inline editing on through step 156 and returns true, so the after hooks run.
        	performUpdateToVersion156();

        	return true;
        }
        /// <summary>
        /// The download check needs a downloader, a non-widget project, and a layout that is both
        /// defined and present.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion190() {
            if (_layoutDownloader != null && !_webProject.IsWidgetWebProject && _webProject.SettingsLayout.IsLayoutDefined && _webProject.SettingsLayout.ExistsLayout) {
                // Local layouts are skipped; only other layouts are handed to the downloader.
                if (! LocalLayoutHelper.IsLocalLayout(_webProject)) {
                    LayoutHeaderInformation layoutHeaderInformation = new LayoutHeaderInformation();
                    // Header information is read from the layout folder and given to the
                    // downloader, which decides whether to download.
                    layoutHeaderInformation.LoadFromFolder(_webProject.SettingsLayout.LayoutFolderPath);
                    _layoutDownloader.CheckDownloadLayout(_webProject, layoutHeaderInformation, _progress);
                }
            }
            // Returns true even when the check was skipped, so any upgrade that reaches 190 asks
            // for the after hooks.
            return true;
        }

        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion191() {
            // Adjusts article fields without checking _didAdjustFields, unlike steps 163 and 164.
            new ArticleFieldsAdjuster(_webProject).AdjustFields();
            return true;
        }

        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion192() {
            // Replays all of step 175, then runs both CSS grid converters in that order.
            performUpdateToVersion175();
            new TemplateOrLayoutCssGridConverter(_host, _webProject, _progress).CheckConvert();
            new TemplateOrLayoutCssGridConverter2(_host, _webProject, _progress).CheckConvert();
            return true;
        }

        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion193() {
            // Paragraph tables are recreated before page items are converted, then layout areas
            // and template scripts are renamed and attribute values converted.
            new ParagraphUpgradeHelper(_webProject, _progress).CreateParagraphTables();
            new ParagraphUpgradeHelper(_webProject, _progress).ConvertPageItems();
            new LocalLayoutAreaRenamer(_host, _webProject, _progress).CheckRename();
            new TemplateScriptRenamer(_host, _webProject, _progress).CheckRename();
            new AttributeValueCasingConverter(_host, _webProject).Convert();
            return false;
        }

        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion194() {
            // The last step. It reruns the second grid converter and the news converter, and the
            // header converter with true, where step 175 passes false.
            new TemplateOrLayoutCssGridConverter2(_host, _webProject, _progress).CheckConvert();
            new MainHeaderArticleConverter(_host, _webProject, _progress).ConvertHeaders(true);
            new NewsArticleConverter(_host, _webProject, _progress).ConvertNewsArticles();
            return true;
        }
        #endregion
        #region Versions 9

        /// <summary>
        /// Replays six earlier steps for non-widget projects before the numbered steps. Steps 112,
        /// 92, 85, 55 and 63 check for tables or columns before adding them. Step 48 rewrites
        /// string values only where ReplaceScriptSyntax changes them.
        /// </summary>
        private void performOneTimeUpdateBeforeV09() {
        	if (! _webProject.IsWidgetWebProject) {
    	        performUpdateToVersion112();
    	        performUpdateToVersion92();
    	        performUpdateToVersion85();
    	        performUpdateToVersion48();
    	        performUpdateToVersion55();
    	        performUpdateToVersion63();
        	}
        }
        
        /// <summary>
        /// Has an empty body for every project type.
        /// </summary>
        private void performOneTimeUpdateAfterV09() {
        	if (! _webProject.IsWidgetWebProject) {
        		
        	}
        }

        /// <summary>
        /// For every table that GetTableNames returns, loads all rows and passes each string column
        /// value through ReplaceScriptSyntax. It writes the table back once, and only if some value
        /// changed. Steps 73, 78, 81, 82 and 96 and performOneTimeUpdateBeforeV09 replay it.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion48() {
            string[] tablenames = _webProject.DataQuerier.GetTableNames();
            // A null table list skips the whole step.
            if (tablenames != null) {
                foreach (string tablename in tablenames) {
                    using (IAdoNetUpdater updater = _webProject.DataQuerier.CreateUpdater()) {
                        updater.Open(string.Format("SELECT * FROM [{0}]", tablename));
                        // A table whose updater yields no rows collection is skipped.
                        if (updater.Rows != null) {
                            // go through columns and adjust the row!
                            bool changed = false;
                            foreach (DataRow row in updater.Rows) {
                                bool changedthisrow = false;
                                foreach (DataColumn column in updater.Table.Columns) {
                                    // Only string columns are rewritten; other column types are
                                    // left as they are.
                                    if (column.DataType == typeof (string)) {
                                        string oldvalue;
                                        DBHelper.ReadField(out oldvalue, row[column]);
                                        string newvalue = Upgrading.Template.Core.FromV10.TemplateProjectUpgradeHelper.ReplaceScriptSyntax(oldvalue);
                                        // Comparing old and new values keeps unchanged rows from
                                        // being written.
                                        if (newvalue != oldvalue) {
                                            row[column] = DBHelper.WriteField(newvalue);
                                            changed = true;
                                            changedthisrow = true;
                                        }
                                    }
                                }
                            }
                            // One Update call per table, made only if some row changed.
                            if (changed)
                                updater.Update(IdentityControl.DontRetrieveIdentity);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the table schema once instead of checking each column. A null schema, taken here
        /// as a missing table, skips the additions for that table.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion49() {
            DataColumnCollection columns = _webProject.DataQuerier.GetTableSchema("RenderFileOperationJob");
            if (columns != null) {
                if (! columns.Contains("ProjectFolderID")) {
                    _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [RenderFileOperationJob] \r\n" +
                                                            "						ADD [ProjectFolderID] INTEGER");
                }
                if (! columns.Contains("UserReadableName")) {
                    _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [RenderFileOperationJob] \r\n" +
                                                            "						ADD [UserReadableName] $(text)(255)");
                }
            }

            // The publish job table is checked the same way, for one column only.
            columns = _webProject.DataQuerier.GetTableSchema("PublishFileOperationJob");
            if (columns != null && ! columns.Contains("UserReadableName")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [PublishFileOperationJob] \r\n" +
                                                        "						ADD [UserReadableName] $(text)(255)");
            }
        }

        /// <summary>
        /// Adds the form columns to [Asset], copies each old [Form] row into the asset with the
        /// same ID, then drops the [Form] table and the [AssetFormView] view.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion50() {
            if (! _webProject.DataQuerier.ContainsTableColumn("[Asset]", "[FormActionUrl]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] \r\n" +
                                                        "						ADD [FormActionUrl] $(text)(255)");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[Asset]", "[FormSuccessUrl]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] \r\n" +
                                                        "						ADD [FormSuccessUrl] $(text)(255)");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[Asset]", "[FormErrorUrl]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] \r\n" +
                                                        "						ADD [FormErrorUrl] $(text)(255)");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[Asset]", "[FormEMail]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] \r\n" +
                                                        "						ADD [FormEMail] $(text)(255)");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[Asset]", "[FormSubject]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] \r\n" +
                                                        "						ADD [FormSubject] $(text)(255)");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[Asset]", "[FormFieldValues]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] \r\n" +
                                                        "						ADD [FormFieldValues] $(memo)");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[Asset]", "[FormGridTemplate]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] \r\n" +
                                                        "						ADD [FormGridTemplate] $(text)(255)");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[Asset]", "[FormSuccessUrlTarget]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] \r\n" +
                                                        "						ADD [FormSuccessUrlTarget] $(text)(255)");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[Asset]", "[FormErrorUrlTarget]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] \r\n" +
                                                        "						ADD [FormErrorUrlTarget] $(text)(255)");
            }
				
			// Step 107 runs before the copy, so [UICategoryName] exists on [Asset] by then.
			performUpdateToVersion107();
            // Each form row is matched to the asset with the same [ID]. Form rows without a
            // matching asset are skipped.
            if (_webProject.DataQuerier.ContainsTable("[Form]")) {
                DataTable theFormsTable = _webProject.DataQuerier.ExecuteTable("SELECT * FROM [Form]");
                if (theFormsTable != null) {
                    foreach (DataRow formRow in theFormsTable.Rows) {
                        using (IAdoNetUpdater updater = _webProject.DataQuerier.CreateUpdater()) {
                            updater.Open(string.Format("SELECT TOP 1 * \r\n" +
                                                       "										FROM [Asset]\r\n" +
                                                       "										WHERE [ID]={0}", formRow["ID"]));
                            if (updater.HasRow) {
                                updater.Row["FormActionUrl"] = formRow["ActionUrl"];
                                updater.Row["FormSuccessUrl"] = formRow["SuccessUrl"];
                                updater.Row["FormErrorUrl"] = formRow["ErrorUrl"];
                                updater.Row["FormEMail"] = formRow["EMail"];
                                updater.Row["FormSubject"] = formRow["Subject"];
                                updater.Row["FormFieldValues"] = formRow["FieldValues"];
                                updater.Row["FormGridTemplate"] = formRow["GridTemplate"];
                                updater.Row["FormSuccessUrlTarget"] = formRow["SuccessUrlTarget"];
                                updater.Row["FormErrorUrlTarget"] = formRow["ErrorUrlTarget"];


                                updater.Update(IdentityControl.DontRetrieveIdentity);
                            }
                        }
                    }
                }
            }
            // [Form] is dropped only after the loop above has copied its rows.
            if (_webProject.DataQuerier.ContainsTable("[Form]"))
                _webProject.DataQuerier.ExecuteNonQuery("DROP TABLE [Form]");

            // The view is dropped through SafeDropView of the version 11 helper.
            new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropView("[AssetFormView]");
        }

        /// <summary>
        /// Step 59 runs before 51A.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion51() {
            performUpdateToVersion59();//force perform here!
            DoPerformUpdateToVersion51A();
        }
      
        /// <summary>
        /// Adds the precalculated output path column, then runs step 111. If 111 adds [UniqueID],
        /// it calls 51B, which calls this method again. On that second run, 111 finds [UniqueID]
        /// and returns at once, so the recursion stops after one extra round.
        /// </summary>
        private void DoPerformUpdateToVersion51A() {
            if (! _webProject.DataQuerier.ContainsTableColumn("[Asset]", "[PrecalculatedRelativeOutputPath]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] ADD [PrecalculatedRelativeOutputPath] $(text)(255)");
            }
            performUpdateToVersion111();//force perform here!
        }
        
        /// <summary>
        /// Bundle of asset-related steps replayed by many later steps (64, 66, 77, 79, 84, 93, 106,
        /// 108, 111). Each part checks before it adds a column.
        /// </summary>
        private void PerformUpdateToVersion51B() {
            DoPerformUpdateToVersion51A();
            performUpdateToVersion59();
            PerformUpdateToVersion66A();
            performUpdateToVersion107();
        }

        /// <summary>
        /// Adds the shared columns to [PageItem], then moves the type-specific data of the old
        /// [Article] and [Database] tables into matching [PageItem] rows, and finally drops the old
        /// tables.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion52() {
            if (! _webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[Type]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [PageItem] ADD [Type] INTEGER");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[Style]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [PageItem] ADD [Style] $(text)(50)");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[ItemTemplate]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [PageItem] ADD [ItemTemplate] $(text)(255)");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[FieldValues]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [PageItem] ADD [FieldValues] $(memo)");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[Excerpt]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [PageItem] ADD [Excerpt] $(memo)");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[Index]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [PageItem] ADD [Index] $(memo)");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[MetaInfo]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [PageItem] ADD [MetaInfo] $(text)(50)");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[ImportSettings]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [PageItem] ADD [ImportSettings] $(memo)");
            }

            // do all articles
            if (_webProject.DataQuerier.ContainsTable("[Article]")) {
                DataTable theArticlesTable = _webProject.DataQuerier.ExecuteTable("SELECT * FROM [Article]");
                if (theArticlesTable != null) {
                    foreach (DataRow articleRow in theArticlesTable.Rows) {
                        using (IAdoNetUpdater updater = _webProject.DataQuerier.CreateUpdater()) {
                            updater.Open(string.Format("SELECT TOP 1 * \r\n" +
                                                       "									FROM [PageItem]\r\n" +
                                                       "									WHERE [ID]={0}", articleRow["ID"]));
                            if (updater.HasRow) {
                                // The type stored decides whether the row is an article or a
                                // database item.
                                updater.Row["Type"] = DBHelper.WriteField(((int) PageItemType.Article));
                                updater.Row["Style"] = articleRow["ArticleStyle"];
                                updater.Row["ItemTemplate"] = articleRow["ItemTemplate"];
                                updater.Row["FieldValues"] = articleRow["FieldValues"];
                                updater.Row["Excerpt"] = articleRow["Excerpt"];
                                updater.Row["Index"] = articleRow["Index"];
                                updater.Row["MetaInfo"] = articleRow["MetaInfo"];
                                // Articles get no import settings; the database block below copies
                                // them from its own rows.
                                updater.Row["ImportSettings"] = DBNull.Value;

                                updater.Update(IdentityControl.DontRetrieveIdentity);
                            }
                        }
                    }
                }
            }

            
            // do all database
            if (_webProject.DataQuerier.ContainsTable("[Database]")) {
                DataTable theDatabaseTable = _webProject.DataQuerier.ExecuteTable("SELECT * FROM [Database]");
                if (theDatabaseTable != null) {
                    foreach (DataRow databaseRow in theDatabaseTable.Rows) {
                        using (IAdoNetUpdater updater = _webProject.DataQuerier.CreateUpdater()) {
                            updater.Open(string.Format("SELECT TOP 1 * \r\n" +
                                                       "									FROM [PageItem]\r\n" +
                                                       "									WHERE [ID]={0}", databaseRow["ID"]));
                            if (updater.HasRow) {
                                updater.Row["Type"] = DBHelper.WriteField(((int) PageItemType.Database));
                                updater.Row["Style"] = databaseRow["DatabaseStyle"];
                                updater.Row["ItemTemplate"] = DBNull.Value;
                                updater.Row["FieldValues"] = databaseRow["FieldValues"];
                                updater.Row["Excerpt"] = DBNull.Value;
                                updater.Row["Index"] = databaseRow["Index"];
                                updater.Row["MetaInfo"] = databaseRow["MetaInfo"];
                                updater.Row["ImportSettings"] = databaseRow["ImportSettings"];

                                updater.Update(IdentityControl.DontRetrieveIdentity);
                            }
                        }
                    }
                }
            }

            // Constraints and the [PageItemView] view are removed before the old tables are
            // dropped.
            _webProject.DataQuerier.DropConstraint("[Attribute]", "[ArticleAttribute]");
            _webProject.DataQuerier.DropConstraint("[Article]", "[PageItemArticle]");
            _webProject.DataQuerier.DropConstraint("[Database]", "[PageItemDatabase]");
            new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropView("[PageItemView]");
            if (_webProject.DataQuerier.ContainsTable("[Article]"))
                _webProject.DataQuerier.ExecuteNonQuery("DROP TABLE [Article]");
            if (_webProject.DataQuerier.ContainsTable("[Database]"))
                _webProject.DataQuerier.ExecuteNonQuery("DROP TABLE [Database]");			
        }
        
        /// <summary>
        /// Only forwards to 53A, which steps 66, 77, 79, 84, 93 and 119 also call.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion53() {
        	performUpdateToVersion53A();
        }
        
        /// <summary>
        /// Adds the workflow columns through 66A and the RSS flag through 119. When 119 adds its
        /// column, it calls this method once more and then finds the column present.
        /// </summary>
        private void performUpdateToVersion53A() {
            PerformUpdateToVersion66A();
            performUpdateToVersion119();
        }

        /// <summary>
        /// Moves attribute ownership from [ArticleID] to [PageItemID].
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion54() {
            if (! _webProject.DataQuerier.ContainsTableColumn("[Attribute]", "[PageItemID]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Attribute] ADD [PageItemID] INTEGER");
            }
            // Runs only while the old column still exists. Values are copied, old indexes dropped,
            // new ones created, and the old column dropped last. The new unique index makes an
            // attribute name unique per page item and page.
            if (_webProject.DataQuerier.ContainsTableColumn("[Attribute]", "[ArticleID]")) {
                _webProject.DataQuerier.ExecuteNonQuery("UPDATE [Attribute] SET [PageItemID]=[ArticleID]");
                _webProject.DataQuerier.DropIndex("[Attribute]", "[ArticleID]");
                _webProject.DataQuerier.DropIndex("[Attribute]", "[Name]");
                _webProject.DataQuerier.DropIndex("[Attribute]", "[PageItemID]");
                _webProject.DataQuerier.ExecuteNonQuery("CREATE INDEX [PageItemID]\r\n" +
                                                        "					ON [Attribute] ([PageItemID])");
                _webProject.DataQuerier.ExecuteNonQuery("CREATE UNIQUE INDEX [Name]\r\n" +
                                                        "					ON [Attribute] ([Name], [PageItemID], [PageID])");

                _webProject.DataQuerier.DropTableColumn("[Attribute]", "[ArticleID]");
            }
        }

        /// <summary>
        /// Builds the user group model. It creates [UserGroup] and [UserMembership], gives [User]
        /// an ID key, turns the old role flags into memberships, links [Permission] rows to groups,
        /// drops the old columns, and adds the foreign keys.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion55() {
            // add the two tables first!
            if (! _webProject.DataQuerier.ContainsTable("UserGroup")) {
                _webProject.DataQuerier.ExecuteNonQuery("CREATE TABLE [UserGroup] \r\n" +
                                                        "					(\r\n" +
                                                        "						[ID] COUNTER CONSTRAINT PrimaryKey PRIMARY KEY, \r\n" +
                                                        "						[UniqueStoreID] $(text)(50),\r\n" +
                                                        "						\r\n" +
                                                        "						[Name] $(text)(100),\r\n" +
                                                        "						[Role] INTEGER,\r\n" +
                                                        "						[Description] $(memo),\r\n" +
                                                        "						[ADID] $(text)(255),\r\n" +
                                                        "						[CategoryName] $(text)(255),\r\n" +
                                                        "						[Active] BIT\r\n" +
                                                        "					)");
            }
            // The columns are checked one by one even after the create above, because a table
            // created by an earlier version may lack some of them.
            if (! _webProject.DataQuerier.ContainsTableColumn("UserGroup", "UniqueStoreID")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [UserGroup] ADD [UniqueStoreID] $(text)(250)");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("UserGroup", "Name")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [UserGroup] ADD [Name] $(text)(100)");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("UserGroup", "Role")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [UserGroup] ADD [Role] INTEGER");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("UserGroup", "Active")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [UserGroup] ADD [Active] BIT");
            }

            if (! _webProject.DataQuerier.ContainsTable("UserMembership")) {
                _webProject.DataQuerier.ExecuteNonQuery("CREATE TABLE [UserMembership] \r\n" +
                                                        "					(\r\n" +
                                                        "						[ID] COUNTER CONSTRAINT PrimaryKey PRIMARY KEY, \r\n" +
                                                        "						[UniqueStoreID] $(text)(50),\r\n" +
                                                        "						\r\n" +
                                                        "						[UserID] INTEGER,\r\n" +
                                                        "						[UserGroupID] INTEGER\r\n" +
                                                        "					)");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("UserMembership", "UniqueStoreID")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [UserMembership] ADD [UniqueStoreID] $(text)(250)");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("UserMembership", "UserID")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [UserMembership] ADD [UserID] INTEGER");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("UserMembership", "UserGroupID")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [UserMembership] ADD [UserGroupID] INTEGER");
            }

            if (! _webProject.DataQuerier.ContainsTableColumn("[User]", "[SamName]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [User] ADD [SamName] $(text)(100)");
            }
            // [SamName] is filled from [Name] only where it is empty or null, so existing values
            // stay.
            if (_webProject.DataQuerier.ContainsTableColumn("[User]", "[Name]")) {
                _webProject.DataQuerier.ExecuteNonQuery("UPDATE [User] \r\n" +
                                                        "						SET [SamName]=[Name] \r\n" +
                                                        "						WHERE [SamName] IS NULL OR [SamName]=''");
                // clear constraints of Permission table!
                // That is needed at least for MS-SQL because something might still reference the PK!
                _webProject.DataQuerier.DropAllTableConstraints("[Permission]");
                // also clear PK here. But only if [User] doesn't get a new ID!
                if (! _webProject.DataQuerier.ContainsTableColumn("[User]", "[ID]"))
                    _webProject.DataQuerier.DropIndex("[User]", "[PrimaryKey]");
            }
            // The counter key column is added only when [User] has no [ID] yet.
            if (! _webProject.DataQuerier.ContainsTableColumn("[User]", "[ID]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [User] ADD [ID] COUNTER CONSTRAINT PrimaryKey PRIMARY KEY");
            }

            if (! _webProject.DataQuerier.ContainsTableColumn("[User]", "[DomainName]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [User] ADD [DomainName] $(text)(100)");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[User]", "[EMail]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [User] ADD [EMail] $(text)(250)");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[User]", "[IsActiveDirectoryUser]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [User] ADD [IsActiveDirectoryUser] BIT");
            }

            // Step 94 runs at this point, before the three user groups are looked up.
            performUpdateToVersion94();//force please!

            // Need to ensure 3 base user groups exist!
            int useradmingroupid = new FromV09.WebProjectUpgradeHelper(_host, _webProject, _originalWebProjectFolderPath).checkGetUserGroup(UserRole.Administrator);
            int userwebmastergroupid = new FromV09.WebProjectUpgradeHelper(_host, _webProject, _originalWebProjectFolderPath).checkGetUserGroup(UserRole.Webmaster);
            int usereditorgroupid = new FromV09.WebProjectUpgradeHelper(_host, _webProject, _originalWebProjectFolderPath).checkGetUserGroup(UserRole.Editor);

            // Old info must be transfered into the "Bridge" tables!
            // Go through old users and see whether groups must be added or ensured!
            if (_webProject.DataQuerier.ContainsTableColumn("[User]", "[Administrator]")) {
                _webProject.DataQuerier.ExecuteNonQuery(string.Format("INSERT INTO [UserMembership] \r\n" +
                                                                      "						([UserID], [UserGroupID], [UniqueStoreID])\r\n" +
                                                                      "\r\n" +
                                                                      "						SELECT [User].[ID], {0}, '{1}' \r\n" +
                                                                      "						FROM [User] \r\n" +
                                                                      "						WHERE [User].[Administrator]=$(true) AND [User].[ID] NOT IN\r\n" +
                                                                      "						(SELECT [UserMembership].[UserID] FROM [UserMembership] WHERE [UserMembership].[UserGroupID]={0})",
                                                                      useradmingroupid, Guid.NewGuid()));
            }
            // The same insert for the webmaster flag and group.
            if (_webProject.DataQuerier.ContainsTableColumn("[User]", "[Webmaster]")) {
                _webProject.DataQuerier.ExecuteNonQuery(string.Format("INSERT INTO [UserMembership] \r\n" +
                                                                      "							([UserID], [UserGroupID], [UniqueStoreID])\r\n" +
                                                                      "\r\n" +
                                                                      "							SELECT [User].[ID], {0}, '{1}' \r\n" +
                                                                      "							FROM [User] \r\n" +
                                                                      "							WHERE [User].[Webmaster]=$(true) AND [User].[ID] NOT IN\r\n" +
                                                                      "							(SELECT [UserMembership].[UserID] FROM [UserMembership] WHERE [UserMembership].[UserGroupID]={0})",
                                                                      userwebmastergroupid, Guid.NewGuid()));
            }
            // The same insert for the editor flag and group.
            if (_webProject.DataQuerier.ContainsTableColumn("[User]", "[Editor]")) {
                _webProject.DataQuerier.ExecuteNonQuery(string.Format("INSERT INTO [UserMembership] \r\n" +
                                                                      "						([UserID], [UserGroupID], [UniqueStoreID])\r\n" +
                                                                      "\r\n" +
                                                                      "						SELECT [User].[ID], {0}, '{1}' \r\n" +
                                                                      "						FROM [User] \r\n" +
                                                                      "						WHERE [User].[Editor]=$(true) AND [User].[ID] NOT IN\r\n" +
                                                                      "						(SELECT [UserMembership].[UserID] FROM [UserMembership] WHERE [UserMembership].[UserGroupID]={0})",
                                                                      usereditorgroupid, Guid.NewGuid()));
            }

            // The permission table must get its relationship to the group!
            if (! _webProject.DataQuerier.ContainsTableColumn("[Permission]", "[UserGroupID]")) {
                // Permissions get a group reference that is filled below from the old user name.
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Permission] ADD [UserGroupID] INTEGER");
            }
            // give it a primary key! Must happen before work is done on table because otherwise problems with constraints and indexes in MS Sql and Jet OLEDB!
            if (! _webProject.DataQuerier.ContainsTableColumn("[Permission]", "[ID]")) {
                _webProject.DataQuerier.DropIndex("[Permission]", "[PrimaryKey]");
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Permission] ADD [ID] COUNTER CONSTRAINT PrimaryKey PRIMARY KEY");
            }

            // tidy up the new P_ rights.
            if (! _webProject.DataQuerier.ContainsTableColumn("[Permission]", "[P_Read]")) {
                // The new P_ bit columns are added if they are missing.
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Permission] ADD [P_Read] BIT");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[Permission]", "[P_Audience]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Permission] ADD [P_Audience] BIT");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[Permission]", "[P_Release]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Permission] ADD [P_Release] BIT");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[Permission]", "[P_EditPage]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Permission] ADD [P_EditPage] BIT");
            }
            // Old permission values are copied into the new P_ column before the old column is
            // dropped. [EditPageItem] below works the same way.
            if (_webProject.DataQuerier.ContainsTableColumn("[Permission]", "[EditPage]")) {
                _webProject.DataQuerier.ExecuteNonQuery("UPDATE [Permission] SET [P_EditPage]=[EditPage]");
                _webProject.DataQuerier.DropTableColumn("[Permission]", "[EditPage]");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[Permission]", "[P_EditPageItem]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Permission] ADD [P_EditPageItem] BIT");
            }
            if (_webProject.DataQuerier.ContainsTableColumn("[Permission]", "[EditPageItem]")) {
                _webProject.DataQuerier.ExecuteNonQuery("UPDATE [Permission] SET [P_EditPageItem]=[EditPageItem]");
                _webProject.DataQuerier.DropTableColumn("[Permission]", "[EditPageItem]");
            }

            // go through permissions and set the bridges reflecting the users which have the permissions!
            if (_webProject.DataQuerier.ContainsTableColumn("[Permission]", "[UserName]")) {
                using (IAdoNetUpdater updater = _webProject.DataQuerier.CreateUpdater()) {
                    updater.Open("SELECT *\r\n" +
                                 "					FROM [Permission]");
                    if (updater.HasRow) {
                        foreach (DataRow row in updater.Rows) {
                            string username;
                            DBHelper.ReadField(out username, row["UserName"]);

                            int UserGroupID = Convert.ToInt32(_webProject.DataQuerier.ExecuteValue(string.Format("SELECT [UserGroup].[ID] \r\n" +
                                                                                                                 "								FROM [UserGroup] \r\n" +
                                                                                                                 "								WHERE [UserGroup].[ID] IN\r\n" +
                                                                                                                 "								(\r\n" +
                                                                                                                 "									SELECT [UserMembership].[UserGroupID]\r\n" +
                                                                                                                 "									FROM [UserMembership]\r\n" +
                                                                                                                 "									WHERE [UserMembership].[UserID] IN\r\n" +
                                                                                                                 "									(\r\n" +
                                                                                                                 "										SELECT [User].[ID]\r\n" +
                                                                                                                 "										FROM [User]\r\n" +
                                                                                                                 "										WHERE [User].[SamName]='{0}'\r\n" +
                                                                                                                 "									)\r\n" +
                                                                                                                 "								)", (username ?? string.Empty).Replace("'", "''"))));

                            row["UserGroupID"] = UserGroupID;
                        }
                        // All rows are written back in one update, after every row has its group
                        // ID.
                        updater.Update(IdentityControl.DontRetrieveIdentity);
                    }
                }
                // [UserName] is dropped only after the mapping above has used it.
                _webProject.DataQuerier.DropTableColumn("[Permission]", "[UserName]");
            }

            // The old role flags are dropped after the membership inserts have read them.
            _webProject.DataQuerier.DropTableColumn("[User]", "[Administrator]");
            _webProject.DataQuerier.DropTableColumn("[User]", "[Webmaster]");
            _webProject.DataQuerier.DropTableColumn("[User]", "[Editor]");
            _webProject.DataQuerier.DropTableColumn("[User]", "[EditorInChief]");

            // The bridge table needs something first before the constraint to the group can be made!
            if (! _webProject.DataQuerier.ContainsConstraint("[UserMemberShip]", "[UserGroupUserMembership]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [UserMemberShip] \r\n" +
                                                        "						ADD CONSTRAINT [UserGroupUserMembership] \r\n" +
                                                        "						FOREIGN KEY ([UserGroupID]) \r\n" +
                                                        "						REFERENCES [UserGroup] ([ID]) ");
            }
            // The permission table needs something first before the constraint to the group can be made!
            if (! _webProject.DataQuerier.ContainsConstraint("[Permission]", "[PermissionUserGroup]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Permission] \r\n" +
                                                        "						ADD CONSTRAINT [PermissionUserGroup] \r\n" +
                                                        "						FOREIGN KEY ([UserGroupID]) \r\n" +
                                                        "						REFERENCES [UserGroup] ([ID]) ");
            }
        }

        /// <summary>
        /// Drops the page workflow state column, then replays step 85.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion56() {
            _webProject.DataQuerier.DropTableColumn("[Page]", "[WorkflowState]");
            performUpdateToVersion85();
        }

        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion57() {
            if (! _webProject.DataQuerier.ContainsTableColumn("[PublishFileOperationJob]", "[ProjectFolderID]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [PublishFileOperationJob] \r\n" +
                                                        "					ADD [ProjectFolderID] INTEGER");
            }
        }

        /// <summary>
        /// The old primary key index is dropped first, then [ID] is added as the new counter
        /// primary key, only when [ID] is missing.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion58() {
            if (! _webProject.DataQuerier.ContainsTableColumn("[Settings]", "[ID]")) {
                _webProject.DataQuerier.DropIndex("[Settings]", "[PrimaryKey]");
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Settings] ADD [ID] COUNTER CONSTRAINT PrimaryKey PRIMARY KEY");
            }
        }

        /// <summary>
        /// Adds the asset output file name and PDF flag. Steps 51, 64 and 51B replay this.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion59() {
            if (! _webProject.DataQuerier.ContainsTableColumn("[Asset]", "[OutputFileName]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] \r\n" +
                                                        "					ADD [OutputFileName] $(text)(255)");
            }

            if (! _webProject.DataQuerier.ContainsTableColumn("[Asset]", "[ConvertToPdf]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] \r\n" +
                                                        "					ADD [ConvertToPdf] BIT");
            }
        }

        /// <summary>
        /// Adds page expiry, responsible-user and remark columns. If [PageIndexKeyword] is missing,
        /// it creates that table with a primary index over keyword and page.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion60() {
            if (! _webProject.DataQuerier.ContainsTableColumn("[Page]", "[ExpirationDate]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Page] \r\n" +
                                                        "					ADD [ExpirationDate] DATETIME");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[Page]", "[ResponsibleUserSamName]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Page] \r\n" +
                                                        "					ADD [ResponsibleUserSamName] $(text)(100)");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[Page]", "[ResponsibleUserSamName2]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Page] \r\n" +
                                                        "					ADD [ResponsibleUserSamName2] $(text)(100)");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[Page]", "[Remarks]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Page] \r\n" +
                                                        "					ADD [Remarks] $(memo)");
            }

            if (! _webProject.DataQuerier.ContainsTable("[PageIndexKeyword]")) {
                _webProject.DataQuerier.ExecuteNonQuery("CREATE TABLE [PageIndexKeyword] \r\n" +
                                                        "					(\r\n" +
                                                        "						[IndexKeyword] $(text)(255), \r\n" +
                                                        "						[PageID] INTEGER\r\n" +
                                                        "					)");
                _webProject.DataQuerier.ExecuteNonQuery("CREATE INDEX [PrimaryKey] \r\n" +
                                                        "					ON [PageIndexKeyword]  ([IndexKeyword], [PageID]) \r\n" +
                                                        "					WITH PRIMARY");
            }
        }

        /// <summary>
        /// Creates the [ChangeLog] table if missing. Step 147 drops it again.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion61() {
            if (! _webProject.DataQuerier.ContainsTable("[ChangeLog]")) {
                _webProject.DataQuerier.ExecuteNonQuery("CREATE TABLE [ChangeLog] \r\n" +
                                                        "					(\r\n" +
                                                        "						[ID] COUNTER CONSTRAINT PrimaryKey PRIMARY KEY, \r\n" +
                                                        "						[DateOfOperation] DATETIME,\r\n" +
                                                        "						[UserSamName] $(text)(100),\r\n" +
                                                        "						[OperationType] $(text)(50),\r\n" +
                                                        "						[TableID] INTEGER,\r\n" +
                                                        "						[TableName] $(text)(200)\r\n" +
                                                        "					)");
            }
        }

        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion62() {
            if (! _webProject.DataQuerier.ContainsTableColumn("[RenderFileOperationJob]", "[ConvertToPdf]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [RenderFileOperationJob] \r\n" +
                                                        "					ADD [ConvertToPdf] BIT");
            }
        }

        /// <summary>
        /// Adds the import source column to [User] and [UserGroup].
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion63() {
            if (! _webProject.DataQuerier.ContainsTableColumn("[User]", "[ImportSourceGuid]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [User] \r\n" +
                                                        "					ADD [ImportSourceGuid] $(text)(255)");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[UserGroup]", "[ImportSourceGuid]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [UserGroup] \r\n" +
                                                        "					ADD [ImportSourceGuid] $(text)(255)");
            }
        }

        /// <summary>
        /// Replays steps 59, 51B, 80 and 91, then stores every file and image asset, so each is
        /// written again with the current schema.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion64() {
            performUpdateToVersion59();//force perform now!
            PerformUpdateToVersion51B();//force perform now!
            performUpdateToVersion80();
            performUpdateToVersion91();

            // need to store all assets so that they have import folder information!
            IEnumerable<WebFileAsset> theAssets = _webProject.AssetManager.GetAllFileAssets();
            foreach (WebFileAsset asset in theAssets) {
                asset.Store();
            }
            IEnumerable<WebImageAsset> theImages = _webProject.AssetManager.GetAllImageAssets();
            foreach (WebImageAsset asset in theImages) {
                asset.Store();
            }
        }

        /// <summary>
        /// Creates the workflow history and stack tables if missing. Step 143 drops both again.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion65() {
            if (! _webProject.DataQuerier.ContainsTable("[WorkflowHistoryItem]")) {
                _webProject.DataQuerier.ExecuteNonQuery("CREATE TABLE [WorkflowHistoryItem] \r\n" +
                                                        "					(\r\n" +
                                                        "						[ID] COUNTER CONSTRAINT PrimaryKey PRIMARY KEY, \r\n" +
                                                        "						[Date] DATETIME,\r\n" +
                                                        "						[Comment] $(memo),\r\n" +
                                                        "						[UserSamNameComesFrom] $(text)(100),\r\n" +
                                                        "						[UserSamNameGoesTo] $(text)(100),\r\n" +
                                                        "						[UserGroupIDComesFrom] INTEGER,\r\n" +
                                                        "						[UserGroupIDGoesTo] INTEGER,\r\n" +
                                                        "						[StateComesFrom] $(text)(100),\r\n" +
                                                        "						[StateGoesTo] $(text)(100),\r\n" +
                                                        "						[TableID] INTEGER,\r\n" +
                                                        "						[TableName] $(text)(200)\r\n" +
                                                        "					)");
            }

            if (! _webProject.DataQuerier.ContainsTable("[WorkflowStackItem]")) {
                _webProject.DataQuerier.ExecuteNonQuery("CREATE TABLE [WorkflowStackItem] \r\n" +
                                                        "					(\r\n" +
                                                        "						[ID] COUNTER CONSTRAINT PrimaryKey PRIMARY KEY, \r\n" +
                                                        "						[WorkflowHistoryItemID] INTEGER,\r\n" +
                                                        "						[Position] INTEGER\r\n" +
                                                        "					)");
            }
        }

        /// <summary>
        /// Replays 51B, 53A and 66A; 53A already calls 66A, so 66A runs twice.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion66() {
            // These are various old updates which have to come together here! No wonder!

            PerformUpdateToVersion51B();
            performUpdateToVersion53A();
            PerformUpdateToVersion66A();
        }

        /// <summary>
        /// Adds workflow and creation columns to [Asset] and [PageItem], then drops
        /// [PageItem].[CurrentEditor].
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void PerformUpdateToVersion66A() {
            // These are various old updates which have to come together here! No wonder!
            if (! _webProject.DataQuerier.ContainsTableColumn("[Asset]", "[TopWorkflowStackItemID]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] \r\n" +
                                                        "					ADD [TopWorkflowStackItemID] INTEGER");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[Asset]", "[TopWorkflowHistoryItemID]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] \r\n" +
                                                        "					ADD [TopWorkflowHistoryItemID] INTEGER");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[Asset]", "[DateCreated]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] \r\n" +
                                                        "					ADD [DateCreated] DATETIME");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[Asset]", "[Attributes]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] \r\n" +
                                                        "					ADD [Attributes] $(memo)");
            }

            if (! _webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[TopWorkflowStackItemID]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [PageItem] \r\n" +
                                                        "					ADD [TopWorkflowStackItemID] INTEGER");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[TopWorkflowHistoryItemID]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [PageItem] \r\n" +
                                                        "					ADD [TopWorkflowHistoryItemID] INTEGER");
            }
            _webProject.DataQuerier.DropTableColumn("[PageItem]", "[CurrentEditor]");
        }

        /// <summary>
        /// Adds the history comment column if missing.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion67() {
            if (! _webProject.DataQuerier.ContainsTableColumn("[WorkflowHistoryItem]", "[Comment]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [WorkflowHistoryItem] \r\n" +
                                                        "					ADD [Comment] $(memo)");
            }
        }

        /// <summary>
        /// Adds five custom permission bits and the add-subpages bit. Step 115 replays this.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion68() {
            if (! _webProject.DataQuerier.ContainsTableColumn("[Permission]", "[P_Custom1]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Permission] ADD [P_Custom1] BIT");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[Permission]", "[P_Custom2]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Permission] ADD [P_Custom2] BIT");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[Permission]", "[P_Custom3]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Permission] ADD [P_Custom3] BIT");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[Permission]", "[P_Custom4]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Permission] ADD [P_Custom4] BIT");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[Permission]", "[P_Custom5]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Permission] ADD [P_Custom5] BIT");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[Permission]", "[P_AddSubPages]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Permission] ADD [P_AddSubPages] BIT");
            }
        }

        /// <summary>
        /// Drops and recreates [DependencyDirtyReason] with no check, so any rows in it are lost
        /// each time this step runs.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion69() {
            // vorsichtshalber löschen.
            if (_webProject.DataQuerier.ContainsTable("[DependencyDirtyReason]"))
                _webProject.DataQuerier.ExecuteNonQuery("DROP TABLE [DependencyDirtyReason]");
            _webProject.DataQuerier.ExecuteNonQuery("CREATE TABLE [DependencyDirtyReason] \r\n" +
                                                    "				(\r\n" +
                                                    "					[ID] COUNTER CONSTRAINT PrimaryKey PRIMARY KEY, \r\n" +
                                                    "					[Reason] $(memo),\r\n" +
                                                    "					[Date] DATETIME,\r\n" +
                                                    "					[LoggedInUserName] $(text)(255),\r\n" +
                                                    "					[WindowsUserName] $(text)(255),\r\n" +
                                                    "					[WindowsMachineName] $(text)(255),\r\n" +
                                                    "					[Type] INTEGER,\r\n" +
                                                    "					[PageName] $(text)(255)\r\n" +
                                                    "				)");
        }

        /// <summary>
        /// Recreates the same table again, now with a [PageID] column. Existing rows are discarded
        /// here as well.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion70() {
            if (_webProject.DataQuerier.ContainsTable("[DependencyDirtyReason]"))
                _webProject.DataQuerier.ExecuteNonQuery("DROP TABLE [DependencyDirtyReason]");
            _webProject.DataQuerier.ExecuteNonQuery("CREATE TABLE [DependencyDirtyReason] \r\n" +
                                                    "				(\r\n" +
                                                    "					[ID] COUNTER CONSTRAINT PrimaryKey PRIMARY KEY, \r\n" +
                                                    "					[PageID] INTEGER,\r\n" +
                                                    "					[Reason] $(memo),\r\n" +
                                                    "					[Date] DATETIME,\r\n" +
                                                    "					[LoggedInUserName] $(text)(255),\r\n" +
                                                    "					[WindowsUserName] $(text)(255),\r\n" +
                                                    "					[WindowsMachineName] $(text)(255),\r\n" +
                                                    "					[Type] INTEGER,\r\n" +
                                                    "					[PageName] $(text)(255)\r\n" +
                                                    "				)");
        }

        /// <summary>
        /// Adds [User].[Name] if missing. Steps 74, 100, 103 and 110 replay this.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion71() {
            // In J2 wurde das Name Field erst vergessen!
            if (! _webProject.DataQuerier.ContainsTableColumn("[User]", "[Name]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [User] ADD [Name] $(text)(255)");
            }
        }

        /// <summary>
        /// Adds the user-defined info column to both workflow tables.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion72() {
            if (! _webProject.DataQuerier.ContainsTableColumn("[WorkflowHistoryItem]", "[UserDefinedInfo]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [WorkflowHistoryItem] \r\n" +
                                                        "					ADD [UserDefinedInfo] $(text)(255)");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[WorkflowStackItem]", "[UserDefinedInfo]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [WorkflowStackItem] \r\n" +
                                                        "					ADD [UserDefinedInfo] $(text)(255)");
            }
        }

        /// <summary>
        /// Reruns the script syntax rewrite of step 48.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion73() {
            performUpdateToVersion48();
        }
        
        /// <summary>
        /// Replays step 71.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion74() {
            performUpdateToVersion71();
        }

        /// <summary>
        /// For every article style, field definitions are rewritten only when both markers appear.
        /// For example, `type="list" subtype="list-formasset"` becomes `type="form-asset-select" `,
        /// with the subtype text removed. Replace acts on every occurrence in the text.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion75() {
            // changed type in article style file from list to form-asset-select
            using (IAdoNetUpdater updater = _webProject.DataQuerier.CreateUpdater()) {
                updater.Open(string.Format("SELECT  * \r\n" +
                                           "				FROM [ArticleStyle]"));

                bool changed = false;
                foreach (DataRow row in updater.Rows) {
                    string fieldDefs;
                    DBHelper.ReadField(out fieldDefs, row["FieldDefs"]);

                    if (!string.IsNullOrEmpty(fieldDefs) && fieldDefs.Contains("type=\"list\"") && fieldDefs.Contains("subtype=\"list-formasset\"")) {
                        fieldDefs = fieldDefs.Replace("type=\"list\"", "type=\"form-asset-select\"");
                        fieldDefs = fieldDefs.Replace("subtype=\"list-formasset\"", string.Empty);

                        row["FieldDefs"] = DBHelper.WriteField(fieldDefs);
                        changed = true;
                    }
                }

                // The styles table is written only if at least one row changed.
                if (changed) {
                    updater.Update(IdentityControl.DontRetrieveIdentity);
                }
            }
        }

        /// <summary>
        /// Drops the old change-tracking columns with no column check.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion76() {
            _webProject.DataQuerier.DropTableColumn("[PageItem]", "[DateChanged]");
            _webProject.DataQuerier.DropTableColumn("[PageItem]", "[LastEditor]");
            _webProject.DataQuerier.DropTableColumn("[Asset]", "[DateChanged]");
        }

        /// <summary>
        /// Replays the 51B and 53A bundles. Steps 87 and 88 call this step.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion77() {
            PerformUpdateToVersion51B();
            performUpdateToVersion53A();
        }

        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion78() {
            performUpdateToVersion48();
        }

        /// <summary>
        /// Drops the comment columns and adds them again with no check, so any values they held are
        /// discarded. It then replays 51B and 53A.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion79() {
            _webProject.DataQuerier.DropTableColumn("[AssetVersion]", "[VersionModifiedComment]");
            _webProject.DataQuerier.DropTableColumn("[AssetVersion]", "[VersionReleasedComment]");
            _webProject.DataQuerier.DropTableColumn("[PageItemVersion]", "[VersionModifiedComment]");
            _webProject.DataQuerier.DropTableColumn("[PageItemVersion]", "[VersionReleasedComment]");
            _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [AssetVersion] \r\n" +
                                                    "				ADD [VersionModifiedComment] $(memo)");
            _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [AssetVersion] \r\n" +
                                                    "				ADD [VersionReleasedComment] $(memo)");
            _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [PageItemVersion] \r\n" +
                                                    "				ADD [VersionModifiedComment] $(memo)");
            _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [PageItemVersion] \r\n" +
                                                    "				ADD [VersionReleasedComment] $(memo)");

            PerformUpdateToVersion51B();
            performUpdateToVersion53A();
        }

        /// <summary>
        /// Adds the versioning column to render jobs if missing.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion80() {
            if (! _webProject.DataQuerier.ContainsTableColumn("[RenderFileOperationJob]", "[VersioningVersion]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [RenderFileOperationJob] \r\n" +
                                                        "					ADD [VersioningVersion] INTEGER");
            }

        }

        /// <summary>
        /// Reruns step 48.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion81() {
            performUpdateToVersion48();
        }

        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion82() {
            performUpdateToVersion48();
        }

        /// <summary>
        /// Drops three columns, each only if present.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion83() {
            if (_webProject.DataQuerier.ContainsTableColumn("[Page]", "[DynSettings]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Page] \r\n" +
                                                        "					DROP COLUMN [DynSettings]");
            }

            // Also delete some unnecessary columns
            if (_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[AutoImport]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [PageItem] \r\n" +
                                                        "					DROP COLUMN [AutoImport]");
            }
            if (_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[ImportExportValues]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [PageItem] \r\n" +
                                                        "					DROP COLUMN [ImportExportValues]");
            }
        }

        /// <summary>
        /// Replays 51B and 53A.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion84() {
            PerformUpdateToVersion51B();
            performUpdateToVersion53A();
        }

        /// <summary>
        /// Adds workflow columns to [Page] and [AssetCategory]. Step 105 runs between those
        /// additions, so [DynamicSettings] exists before [ParentID] is added.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion85() {
            if (! _webProject.DataQuerier.ContainsTableColumn("[Page]", "[WorkflowInstanceUniqueID]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Page] \r\n" +
                                                        "					ADD [WorkflowInstanceUniqueID] $(text)(100)");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[Page]", "[WorkflowDisabled]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Page] \r\n" +
                                                        "					ADD [WorkflowDisabled] BIT");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[AssetCategory]", "[WorkflowInstanceUniqueID]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [AssetCategory] \r\n" +
                                                        "					ADD [WorkflowInstanceUniqueID] $(text)(100)");
            }
            performUpdateToVersion105();//force perform now!
            if (! _webProject.DataQuerier.ContainsTableColumn("[AssetCategory]", "[ParentID]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [AssetCategory] \r\n" +
                                                        "					ADD [ParentID] INTEGER");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[AssetCategory]", "[WorkflowDisabled]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [AssetCategory] \r\n" +
                                                        "					ADD [WorkflowDisabled] BIT");
            }
        }

        /// <summary>
        /// Passes the general media files folder to the version 9 helper, which does the work.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion86() {
            new FromV09.WebProjectUpgradeHelper(_host, _webProject, _originalWebProjectFolderPath)
                .doPerformUpdateToVersion86(_webProject.SettingsGeneral.MediaFilesFolder, null, true);
        }
        
        /// <summary>
        /// Runs step 86 and the 51B/53A bundle first. It then moves file assets into the folder
        /// categories by reading the old [SourceFolderRelative] value, and replays step 77 at the
        /// end.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion87() {
            performUpdateToVersion86();
            performUpdateToVersion77();
            
            // move any existing file assets into new folder system
            if (_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[SourceFolderRelative]")) {
                // For each file asset, the old relative folder is read directly from [Asset] with
                // cache information for that table.
                IEnumerable<WebFileAsset> theAssets = _webProject.AssetManager.GetAllFileAssets();
                foreach (WebFileAsset asset in theAssets) {
                    string relativefolderpath = ConvertHelper.ToString(_webProject.DataQuerier.ExecuteValue(string.Format("SELECT [SourceFolderRelative]\r\n" +
                                                                                                                           "							FROM [Asset]\r\n" +
                                                                                                                           "							WHERE [ID]={0}", asset.ID),
                                                                                                            new DataCacheInformation("Asset")));
                    WebAssetCategory category;
                    // An empty folder value places the asset in the first root file category.
                    // Otherwise the category matching the folder is looked up.
                    if (String.IsNullOrEmpty(relativefolderpath))
                        category = _webProject.AssetManager.GetRootAssetCategories(AssetType.File)[0];
                    else
                        category = _webProject.AssetManager.GetFileAssetCategoryBySourceFolderRelative(ConvertHelper.ToString(relativefolderpath));
                    // An asset whose folder has no matching category keeps its current category.
                    if (category != null) {
                        asset.Category = category;
                        asset.Store();
                    }
                }
                // remove column afterwards
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] \r\n" +
                                                        "						DROP COLUMN [SourceFolderRelative]");
            }
            
			performUpdateToVersion77();//force to always feed in the new stuff!
        }
        
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion88() {
			performUpdateToVersion77();//force perform now!
        }

        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion89() {
            if (! _webProject.DataQuerier.ContainsTableColumn("[WorkflowHistoryItem]", "[WorkflowClassID]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [WorkflowHistoryItem] \r\n" +
                                                        "					ADD [WorkflowClassID] $(text)(100)");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[WorkflowHistoryItem]", "[WorkflowInstanceID]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [WorkflowHistoryItem] \r\n" +
                                                        "					ADD [WorkflowInstanceID] $(text)(100)");
            }
        }

        /// <summary>
        /// Clears one dynamic setting, then flushes and persists it, so the removal is written at
        /// once.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion90() {
            _webProject.SettingsDynamic["WorkflowDefinitionCustomPagePermissions"] = null;
            _webProject.SettingsDynamic.Flush();
            _webProject.SettingsDynamic.Persist();
        }

        /// <summary>
        /// After step 87, any file asset that still has no category is moved into the first root
        /// file category and stored.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion91() {
            performUpdateToVersion87();
            
            // make sure any existing file assets are actually placed in some folder
            IEnumerable<WebFileAsset> theFileAssets = _webProject.AssetManager.GetAllFileAssets();
            WebAssetCategoryCollection rootCategories = _webProject.AssetManager.GetRootAssetCategories(AssetType.File);
            foreach (WebFileAsset fileAsset in theFileAssets) {
                if (fileAsset.Category == null) {
                    WebFileAssetImportController.PerformFileOperation_MoveFromCurrentFolderToOtherFolder(fileAsset, rootCategories[0]);
                    fileAsset.Store();
                }
            }
        }

        /// <summary>
        /// Adds the group columns to the history table, only if that table exists.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion92() {
            // the workflow history item has changed a bit. The user object it used to contain (which performed the operation) is no longer stored there.
            if (_webProject.DataQuerier.ContainsTable("[WorkflowHistoryItem]")) {
                if (! _webProject.DataQuerier.ContainsTableColumn("[WorkflowHistoryItem]", "[UserGroupIDComesFrom]")) {
                    _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [WorkflowHistoryItem] \r\n" +
                                                            "						ADD [UserGroupIDComesFrom] INTEGER");
                }
                if (! _webProject.DataQuerier.ContainsTableColumn("[WorkflowHistoryItem]", "[UserGroupIDGoesTo]")) {
                    _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [WorkflowHistoryItem] \r\n" +
                                                            "						ADD [UserGroupIDGoesTo] INTEGER");
                }
            }
        }

        /// <summary>
        /// Replays 66A, 51B and 53A.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion93() {
            // correct some user management related workflow bugs from previous versions
            PerformUpdateToVersion66A();//force
            PerformUpdateToVersion51B();//force
            performUpdateToVersion53A();//force
        }

        /// <summary>
        /// Each table is checked for existence before columns are added, so a project without
        /// [User] or [UserGroup] skips that part.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion94() {
            // user or group might not have been updated to version 60. Therefore, add fields only if user table is there at all!
            if (_webProject.DataQuerier.ContainsTable("[User]")) {
                if (! _webProject.DataQuerier.ContainsTableColumn("[User]", "[Description]")) {
                    _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [User] \r\n" +
                                                            "						ADD [Description] $(memo)");
                }
                if (! _webProject.DataQuerier.ContainsTableColumn("[User]", "[ADID]")) {
                    _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [User] \r\n" +
                                                            "						ADD [ADID] $(text)(255)");
                }
                if (! _webProject.DataQuerier.ContainsTableColumn("[User]", "[CategoryName]")) {
                    _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [User] \r\n" +
                                                            "						ADD [CategoryName] $(text)(255)");
                }
            }
            if (_webProject.DataQuerier.ContainsTable("[UserGroup]")) {
                if (! _webProject.DataQuerier.ContainsTableColumn("[UserGroup]", "[Description]")) {
                    _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [UserGroup] \r\n" +
                                                            "						ADD [Description] $(memo)");
                }
                if (! _webProject.DataQuerier.ContainsTableColumn("[UserGroup]", "[ADID]")) {
                    _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [UserGroup] \r\n" +
                                                            "						ADD [ADID] $(text)(255)");
                }
                if (! _webProject.DataQuerier.ContainsTableColumn("[UserGroup]", "[CategoryName]")) {
                    _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [UserGroup] \r\n" +
                                                            "						ADD [CategoryName] $(text)(255)");
                }
            }
        }

        /// <summary>
        /// For non-widget projects, default folder assets are checked and the global calendar
        /// attribute is created with its resource value and category.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion95() {
            if (! _webProject.IsWidgetWebProject) {
                FromV09.WebProjectUpgradeHelper.CheckAddDefaultFolderAssets(_webProject);

                FromV09.WebProjectUpgradeHelper theHelper = new FromV09.WebProjectUpgradeHelper(_host, _webProject, _originalWebProjectFolderPath);
                theHelper.checkCreateGlobalAttribute("so_calendar", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueSOCalendar,
                                                     WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameWidgets);
            }
        }

        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion96() {
            performUpdateToVersion48();
        }

        /// <summary>
        /// [ParentPageIDs] is added for every project. Folder paths are recalculated only for
        /// non-widget projects, over active and inactive, visible and invisible folders.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion97() {
            if (! _webProject.DataQuerier.ContainsTableColumn("[Page]", "[ParentPageIDs]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Page] ADD [ParentPageIDs] $(text)(255)");
            }
            
            if (! _webProject.IsWidgetWebProject) {
            var folders = _webProject.PageManager.GetAllProjectFolders(PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveVisibilityMode.VisibleAndInvisible);
            if (folders != null) {
                foreach (WebProjectFolder folder in folders) {
                    folder.RecalculateFolders(true, true, StoreInformation.All);
                }
            }
            }
        }

        /// <summary>
        /// Runs checkCreateGlobalAttribute for a fixed list of global attribute names, in the
        /// widget, image gallery, form, standard and search categories. Values and categories come
        /// from resources or fixed text. Step 114 replays this list before adding its own.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion98() {

            FromV09.WebProjectUpgradeHelper theHelper = new FromV09.WebProjectUpgradeHelper(_host, _webProject, _originalWebProjectFolderPath);
            // new: register all widget default attributes!
            theHelper.checkCreateGlobalAttribute("so_calendar", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueImportantSchedulesAndEvents, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameWidgets);
            theHelper.checkCreateGlobalAttribute("so_calendar_language", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueEN, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameWidgets);
            theHelper.checkCreateGlobalAttribute("so_countdown_days", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueDays, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameWidgets);
            theHelper.checkCreateGlobalAttribute("so_countdown_hours", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueHours, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameWidgets);
            theHelper.checkCreateGlobalAttribute("so_countdown_minutes", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueMinutes, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameWidgets);
            theHelper.checkCreateGlobalAttribute("so_countdown_seconds", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueSeconds,
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameWidgets);
            theHelper.checkCreateGlobalAttribute("so_counter_visits", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueVisitors, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameWidgets);
            theHelper.checkCreateGlobalAttribute("so_date_language", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueEN, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameWidgets);
            theHelper.checkCreateGlobalAttribute("so_date_time", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueOClock, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameWidgets);
            theHelper.checkCreateGlobalAttribute("so_login_alert", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValuePleaseEnterTheCorrectPassword, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameWidgets);
            theHelper.checkCreateGlobalAttribute("so_login_button", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueIn, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameWidgets);
            theHelper.checkCreateGlobalAttribute("so_login_password", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValuePassword, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameWidgets);
            theHelper.checkCreateGlobalAttribute("so_poll_results", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueResults, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameWidgets);
            theHelper.checkCreateGlobalAttribute("so_poll_submit", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueSendResults, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameWidgets);
            theHelper.checkCreateGlobalAttribute("so_poll_votes", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueVotes, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameWidgets);
            theHelper.checkCreateGlobalAttribute("so_uplink", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueGoToTop, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameWidgets);
            theHelper.checkCreateGlobalAttribute("so_webarticleoverview_more", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueMore, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameWidgets);
            theHelper.checkCreateGlobalAttribute("so_weblog", string.Empty, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameWidgets);
            // Image Gallery
            theHelper.checkCreateGlobalAttribute("picgallery_language", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueEN, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameImageGallery);
            theHelper.checkCreateGlobalAttribute("picgallery_back", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueImportantBack, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameImageGallery);
            theHelper.checkCreateGlobalAttribute("picgallery_forward", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueImportantNext, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameImageGallery);
            theHelper.checkCreateGlobalAttribute("picgallery_overview", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueImportantOverview, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameImageGallery);
            theHelper.checkCreateGlobalAttribute("picgallery_start", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueImportantStart, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameImageGallery);
            theHelper.checkCreateGlobalAttribute("picgallery_stop", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueImportantStop, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameImageGallery);
            // Form Attributes
            theHelper.checkCreateGlobalAttribute("form_script_button_send_title", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueImportantSend, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameForm);
            theHelper.checkCreateGlobalAttribute("form_script_msg_required", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueImportantPleaseFillThisField,
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameForm);
            // Standard Attributes
            theHelper.checkCreateGlobalAttribute("additional_meta", string.Empty, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameStandard);
            theHelper.checkCreateGlobalAttribute("copyright_notice", string.Empty, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameStandard);
            theHelper.checkCreateGlobalAttribute("extern_edit_charset", "UTF-8", 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameStandard);
            theHelper.checkCreateGlobalAttribute("google_analytics", string.Empty, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameStandard);
            theHelper.checkCreateGlobalAttribute("last_update", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueLastModifiedPagelastchange, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameStandard);
            theHelper.checkCreateGlobalAttribute("meta_description", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueForSearchEngines, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameStandard);
            theHelper.checkCreateGlobalAttribute("meta_keywords", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueKeywordsForSearchEngines, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameStandard);
            theHelper.checkCreateGlobalAttribute("print_version", string.Empty, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameStandard);
            theHelper.checkCreateGlobalAttribute("web_name", string.Empty, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameStandard);
            // Search Attributes
            theHelper.checkCreateGlobalAttribute("search_location_link", string.Empty, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameSearch);
            theHelper.checkCreateGlobalAttribute("search_script_button_search_title", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueButtonSearchTitle, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameSearch);
            theHelper.checkCreateGlobalAttribute("search_script_label_keyword", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueSearchTerm, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameSearch);
            theHelper.checkCreateGlobalAttribute("search_script_msg_required", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValuePleaseEnterASearchTerm, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameSearch);
            theHelper.checkCreateGlobalAttribute("search_script_result_label_hits", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueSearchResults, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameSearch);
            theHelper.checkCreateGlobalAttribute("search_script_result_txt_for", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueSearchResultFor, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameSearch);
            theHelper.checkCreateGlobalAttribute("search_script_result_txt_nohits", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueNoPagesWereFound, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameSearch);
        }

        /// <summary>
        /// Each [PageItem] template is passed through five regex replacements from resources, in
        /// fixed order. The table is written back only if some template changed.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion99() {
            using (IAdoNetUpdater updater = _webProject.DataQuerier.CreateUpdater()) {
                updater.Open(string.Format("SELECT * FROM [PageItem]"));
                bool changed = false;

                foreach (DataRow row in updater.Rows) {
                    string v;
                    DBHelper.ReadField(out v, row["ItemTemplate"]);

                    // v2 starts as a copy of v so that the final comparison detects any change
                    // made by the five replacements.
                    string v2 = v;
                    v2 = FromV09.WebProjectUpgradeHelper.regexReplace(v2,
                                                              WebUpgradingResources.Str_Update99Old01,
                                                              WebUpgradingResources.Str_Update99New01);
                    v2 = FromV09.WebProjectUpgradeHelper.regexReplace(v2,
                                                              WebUpgradingResources.Str_Update99Old02,
                                                              WebUpgradingResources.Str_Update99New02);
                    v2 = FromV09.WebProjectUpgradeHelper.regexReplace(v2,
                                                              WebUpgradingResources.Str_Update99Old03,
                                                              WebUpgradingResources.Str_Update99New03);
                    v2 = FromV09.WebProjectUpgradeHelper.regexReplace(v2,
                                                              WebUpgradingResources.Str_Update99Old04,
                                                              WebUpgradingResources.Str_Update99New04);
                    v2 = FromV09.WebProjectUpgradeHelper.regexReplace(v2,
                                                              WebUpgradingResources.Str_Update99Old05,
                                                              WebUpgradingResources.Str_Update99New05);

                    if (v2 != v) {
                        row["ItemTemplate"] = DBHelper.WriteField(v2);
                        changed = true;
                    }
                }

                if (changed) {
                    updater.Update(IdentityControl.DontRetrieveIdentity);
                }
            }
        }

        /// <summary>
        /// Replays step 71.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion100() {
            performUpdateToVersion71();
        }

        /// <summary>
        /// An empty step. It has to exist so the lookup for this number succeeds. Being void, it
        /// returns null through reflection, which marks the after hooks as wanted.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion101() {
		}

        /// <summary>
        /// Widens [PageItem].[ObjectID] to 255 when its schema length is lower. The data moves
        /// through a temporary column: add temp, copy, drop old, add new, copy back, drop temp. For
        /// a 50-character column, values travel to [ObjectID_Temp] and back into the new
        /// 255-character [ObjectID].
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion102() {
            // bei älteren SQL engines ist die Spalte zu knapp dimensioniert!
            DataColumnCollection cols = _webProject.DataQuerier.GetTableSchema("PageItem");
            if (cols != null && cols.Contains("ObjectID")) {
                DataColumn col = cols["ObjectID"];
                if (col.MaxLength < 255) {
                    _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [PageItem] \r\n" +
                                                            "						ADD [ObjectID_Temp] $(text)(255)");
                    _webProject.DataQuerier.ExecuteNonQuery("UPDATE [PageItem] \r\n" +
                                                            "						SET [ObjectID_Temp]=[ObjectID]");
                    _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [PageItem] \r\n" +
                                                            "						DROP COLUMN [ObjectID] ");
                    _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [PageItem] \r\n" +
                                                            "						ADD [ObjectID] $(text)(255)");
                    _webProject.DataQuerier.ExecuteNonQuery("UPDATE [PageItem] \r\n" +
                                                            "						SET [ObjectID]=[ObjectID_Temp]");
                    _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [PageItem] \r\n" +
                                                            "						DROP COLUMN [ObjectID_Temp] ");
                }
            }
        }

        /// <summary>
        /// Replays step 71.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion103() {
            performUpdateToVersion71();
        }

        /// <summary>
        /// Replays step 85.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion104() {
            performUpdateToVersion85();
        }

        /// <summary>
        /// Adds the dynamic settings memo column to asset categories if missing.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion105() {
            if (! _webProject.DataQuerier.ContainsTableColumn("[AssetCategory]", "[DynamicSettings]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [AssetCategory] \r\n" +
                                                        "						ADD [DynamicSettings] $(memo)");
            }
        }
        
        /// <summary>
        /// Replays the 51B bundle.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion106() {
            PerformUpdateToVersion51B();
        }

        /// <summary>
        /// Adds [UICategoryName] to [Asset] if missing. Steps 50 and 51B rely on it.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion107() {
            if (! _webProject.DataQuerier.ContainsTableColumn("[Asset]", "[UICategoryName]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] \r\n" +
                                                        "						ADD [UICategoryName] $(text)(255)");
            }
        }

        /// <summary>
        /// Replays the 51B bundle.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion108() {
            PerformUpdateToVersion51B();
        }

        /// <summary>
        /// Creates the global workflow context menu attribute with the text "false".
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion109() {
            new FromV09.WebProjectUpgradeHelper(_host, _webProject, _originalWebProjectFolderPath).checkCreateGlobalAttribute("enable_workflow_context_menu_items",
                                                                                                                      false.ToString().ToLowerInvariant(), 
                                                                                                                      WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryEnableWorkflowContextMenuItems);
        }

        /// <summary>
        /// Replays step 71.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion110() {
            performUpdateToVersion71();
        }

        /// <summary>
        /// Only when [UniqueID] is missing: the column is added, each asset row gets a fresh GUID,
        /// and 51B is replayed. 51B reaches this step again through 51A, but then the column exists
        /// and nothing runs.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion111() {
            if (! _webProject.DataQuerier.ContainsTableColumn("[Asset]", "[UniqueID]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] ADD [UniqueID] $(text)(45)");

                using (IAdoNetUpdater updater = _webProject.DataQuerier.CreateUpdater()) {
                    updater.Open("SELECT *\r\n" +
                                 "						FROM [Asset]");
                    foreach (DataRow row in updater.Rows) {
                        row["UniqueID"] = DBHelper.WriteField(Guid.NewGuid());
                    }
                    updater.Update();
                }

                PerformUpdateToVersion51B();
            }
        }

        /// <summary>
        /// Adds a version column to [Caching] if missing.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion112() {
            if (! _webProject.DataQuerier.ContainsTableColumn("[Caching]", "[Version]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Caching] ADD [Version] INTEGER");
            }
        }

        /// <summary>
        /// Replays step 97, including the folder recalculation.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion113() {
            performUpdateToVersion97();
        }

        /// <summary>
        /// Replays the attribute list of step 98, then adds standard, extra menu and search
        /// attributes.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion114() {
            performUpdateToVersion98();

            FromV09.WebProjectUpgradeHelper theHelper = new FromV09.WebProjectUpgradeHelper(_host, _webProject, _originalWebProjectFolderPath);
            // All new since version 10 SR1!
            theHelper.checkCreateGlobalAttribute("noscript_text", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueNoScriptText, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameStandard);
            theHelper.checkCreateGlobalAttribute("noscript_name", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueNoScriptName, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameStandard);
            theHelper.checkCreateGlobalAttribute("show_web_name", "true", 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameStandard);
            theHelper.checkCreateGlobalAttribute("htmleditor_addexternalcssfile", "false", 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameStandard);
            theHelper.checkCreateGlobalAttribute("show_breadcrumb", "true", 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameStandard);
            theHelper.checkCreateGlobalAttribute("breadcrumb", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueBreadcrumb, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameStandard);
            theHelper.checkCreateGlobalAttribute("show_web_name_slogan", "true", 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameStandard);
            theHelper.checkCreateGlobalAttribute("web_name_slogan", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueWebNameSlogan, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameStandard);
            theHelper.checkCreateGlobalAttribute("extramenu_1", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueExtraMenu1, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryExtraMenu);
            theHelper.checkCreateGlobalAttribute("extramenu_url_1", string.Empty, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryExtraMenu);
            theHelper.checkCreateGlobalAttribute("extramenu_2", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueExtraMenu2, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryExtraMenu);
            theHelper.checkCreateGlobalAttribute("extramenu_url_2", string.Empty, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryExtraMenu);
            theHelper.checkCreateGlobalAttribute("extramenu_3", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueExtraMenu3, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryExtraMenu);
            theHelper.checkCreateGlobalAttribute("extramenu_url_3", string.Empty, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryExtraMenu);
            theHelper.checkCreateGlobalAttribute("search_field_visible", "true", 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameSearch);
            theHelper.checkCreateGlobalAttribute("search_field_value", WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeValueSearchFieldValue, 
                                                 WebUpgradingResources.Str_CheckCreateGlobalAttribute_AttributeCategoryNameSearch);
        }

        /// <summary>
        /// Replays step 68.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion115() {
            performUpdateToVersion68();
        }

        /// <summary>
        /// Drops [EditPageItems] from [Permission] if present.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion116() {
            if (_webProject.DataQuerier.ContainsTableColumn("[Permission]", "[EditPageItems]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Permission] \r\n" +
                                                        "					DROP COLUMN [EditPageItems]");
            }
        }

        /// <summary>
        /// Grants the add-subpages right to every permission row that may edit pages.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion117() {
            _webProject.DataQuerier.ExecuteNonQuery("UPDATE [Permission] \r\n" +
                                                    "				SET [P_AddSubPages] = $(true)\r\n" +
                                                    "				WHERE [P_EditPage] = $(true)");
        }

        /// <summary>
        /// Adds the import configuration column to users and groups.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion118() {
            // add new fields (only necessary for version 12 beta and forward)
            if (! _webProject.DataQuerier.ContainsTableColumn("[User]", "[ImportConfigurationUniqueID]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [User] \r\n" +
                                                        "					ADD [ImportConfigurationUniqueID] $(text)(50)");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[UserGroup]", "[ImportConfigurationUniqueID]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [UserGroup] \r\n" +
                                                        "					ADD [ImportConfigurationUniqueID] $(text)(50)");
            }
        }

        /// <summary>
        /// Adds [RssFlag] to [PageItemVersion] and replays 53A, only when the column was missing.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion119() {
            if (! _webProject.DataQuerier.ContainsTableColumn("[PageItemVersion]", "[RssFlag]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [PageItemVersion] \r\n" +
                                                        "					ADD [RssFlag] BIT");
                performUpdateToVersion53A();
            }
        }
        
        /// <summary>
        /// Moves [RssFlag] off [PageItem] and onto the version table through step 119, only if
        /// [PageItem] still has it. Step 143 later adds [RssFlag] to [PageItem] again.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion120() {
            // remove the compat version from v12 beta back here.
			if (_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[RssFlag]")) {
                _webProject.DataQuerier.DropTableColumn("[PageItem]", "[RssFlag]");
                performUpdateToVersion119();
            }
        }
        
        /// <summary>
        /// Adds the RSS and inline-editing flags to both style tables, each only if missing. Steps
        /// 182, 185, 159 and performOneTimeUpdateAfterV11 replay it.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion121() {
			if (! _webProject.DataQuerier.ContainsTableColumn("[ArticleStyle]", "[IncludePageItemInRssFeed]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [ArticleStyle] \r\n" +
                                                        "					ADD [IncludePageItemInRssFeed] BIT");
            }
			if (! _webProject.DataQuerier.ContainsTableColumn("[ArticleStyle]", "[IsExplicitInlineEditingStyle]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [ArticleStyle] \r\n" +
                                                        "					ADD [IsExplicitInlineEditingStyle] BIT");
            }
			if (! _webProject.DataQuerier.ContainsTableColumn("[DatabaseStyle]", "[IncludePageItemInRssFeed]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [DatabaseStyle] \r\n" +
                                                        "					ADD [IncludePageItemInRssFeed] BIT");
            }
			if (! _webProject.DataQuerier.ContainsTableColumn("[DatabaseStyle]", "[IsExplicitInlineEditingStyle]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [DatabaseStyle] \r\n" +
                                                        "					ADD [IsExplicitInlineEditingStyle] BIT");
            }
        }
        
        /// <summary>
        /// Creates this [PageItem] index only if no index of that name exists. Step 143 later
        /// rebuilds it with fewer columns.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion122() {
        	// recommended by MS Sql Query builder, but causes error sometimes when pushed into Access Jet OLE DB ...
			if (! _webProject.DataQuerier.ContainsIndex("[PageItem]", "[_dta_index_PageItem_83_1797581442__K21_1_2]")) {
				_webProject.DataQuerier.ExecuteNonQuery("CREATE INDEX [_dta_index_PageItem_83_1797581442__K21_1_2] \r\n" +
														"					ON [PageItem] \r\n" +
														"					(\r\n" +
														"						[VersionCurrentID] ASC,\r\n" +
														"						[ID], \r\n" +
														"						[PageID]\r\n" +
														"					) ");
             }
        }
        
        /// <summary>
        /// Adds two [Asset] indexes, each only if an index of that name is missing.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion123() {
        	// recommended by MS Sql Query builder
			if (! _webProject.DataQuerier.ContainsIndex("[Asset]", "[_dta_index_Asset_3834583409584309673046783409]")) {
				_webProject.DataQuerier.ExecuteNonQuery("CREATE INDEX [_dta_index_Asset_3834583409584309673046783409] \r\n" +
														"					ON [Asset] \r\n" +
														"					(\r\n" +
														"						[Type]\r\n" +
														"					) ");
			}
			// recommended by MS Sql Query builder
			if (! _webProject.DataQuerier.ContainsIndex("[Asset]", "[_dta_index_Asset_0938423894732984732985732]")) {
				_webProject.DataQuerier.ExecuteNonQuery("CREATE INDEX [_dta_index_Asset_0938423894732984732985732] \r\n" +
														"					ON [Asset] \r\n" +
														"					(\r\n" +
														"						[ObjectID],\r\n" +
														"						[Type]\r\n" +
														"					) ");
			}
        }
        
        /// <summary>
        /// Adds the default item template name to both style tables.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion124() {
			if (! _webProject.DataQuerier.ContainsTableColumn("[ArticleStyle]", "[DefaultItemTemplateName]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [ArticleStyle] \r\n" +
                                                        "					ADD [DefaultItemTemplateName] $(text)(255)");
            }
			if (! _webProject.DataQuerier.ContainsTableColumn("[DatabaseStyle]", "[DefaultItemTemplateName]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [DatabaseStyle] \r\n" +
                                                        "					ADD [DefaultItemTemplateName] $(text)(255)");
            }
        }
        
        /// <summary>
        /// The RSS template code is added through the version 9 helper.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion125() {
        	// can otherwise only be found and converted after selecting a style, because styles do not know projects or even store infos.

			new FromV09.WebProjectUpgradeHelper(_host, _webProject, _originalWebProjectFolderPath).CheckAddRssTemplateCode();
		}
		
        /// <summary>
        /// Empty step for the last version 9 database version. It exists so the lookup by number
        /// succeeds.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion126() {
        	
        }
        
        #endregion
        #region Versions 10

        /// <summary>
        /// Runs only for non-widget projects that started at version 126 or below. It checks the
        /// starting version instead of the current one, because the current version has moved on in
        /// later passes.
        /// </summary>
        private void performOneTimeUpdateBeforeV10() {
        	if (! _webProject.IsWidgetWebProject) {
        		if (initialDatabaseVersion <= LatestVersion9DBVersion) {
			        performUpdateToVersion150();
			        
				    // Runs after step 150 has moved the layout folder name into [layoutSettings].
				    new FromV09.WebProjectUpgradeHelper(_host, _webProject, _originalWebProjectFolderPath).CheckMoveGobalOwnLayoutToLocalLayoutsFolder();
			    }
        	}
        }
        
        /// <summary>
        /// Runs the version 10 user management check for non-widget projects.
        /// </summary>
        private void performOneTimeUpdateAfterV10() {
        	if (! _webProject.IsWidgetWebProject) {
			    new FromV10.WebProjectUpgradeHelper(_webProject).CheckReallyTurnOffUserManagement();
        	}
        }

        /// <summary>
        /// Adds output flavor and render job columns to [Caching].
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion127() {
            if (! _webProject.DataQuerier.ContainsTableColumn("[Caching]", "[OutputFlavor]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Caching] \r\n" +
                                                        "					ADD [OutputFlavor] INTEGER");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[Caching]", "[RenderFileOperationJob]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Caching] \r\n" +
                                                        "					ADD [RenderFileOperationJob] INTEGER");
            }
        }

        /// <summary>
        /// Adds the preview build state to pages. Step 129 replays this.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion128() {
            if (! _webProject.DataQuerier.ContainsTableColumn("[Page]", "[PreviewBuildState]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Page] \r\n" +
                                                        "					ADD [PreviewBuildState] INTEGER");
            }
        }

        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion129() {
			performUpdateToVersion128();
        }

        /// <summary>
        /// Creates the calculated page view through the version 11 helper.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion130() {
			new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).createViewCalculatedPageView();
        }

        /// <summary>
        /// Adds output flavor to render jobs and [Caching]. [Caching] may already have it from step
        /// 127, hence the check.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion131() {
            if (! _webProject.DataQuerier.ContainsTableColumn("[RenderFileOperationJob]", "[OutputFlavor]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [RenderFileOperationJob] \r\n" +
                                                        "					ADD [OutputFlavor] INTEGER");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[Caching]", "[OutputFlavor]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Caching] \r\n" +
                                                        "					ADD [OutputFlavor] INTEGER");
            }
        }

        /// <summary>
        /// Empty step. Steps 133 and 134 call it.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion132() {
        }
        
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion133() {
			performUpdateToVersion132();//force perform now!
        }

        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion134() {
			performUpdateToVersion132();//force perform now!
        }

        /// <summary>
        /// Creates a composite [PageItem] index that includes [WorkflowState]. Step 143 rebuilds it
        /// without that column before dropping it.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion135() {
			if (! _webProject.DataQuerier.ContainsIndex("[PageItem]", "[_index478593745894375897]")) {
				_webProject.DataQuerier.ExecuteNonQuery("CREATE INDEX [_index478593745894375897] \r\n" +
														"					ON [PageItem] \r\n" +
														"					(\r\n" +
														"						[PageID] ASC,\r\n" +
														"						[Area], \r\n" +
														"						[DontCache],\r\n" +
														"						[Active],\r\n" +
														"						[WorkflowState]\r\n" +
														"					) ");
             }
        }

        /// <summary>
        /// Step 143 runs first. Then every form asset whose action URL is empty, or contains the
        /// backend host shown in the test, gets the fixed action URL below and is stored. Other
        /// URLs are left as they are.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion136() {
        	performUpdateToVersion143();//force perform now!
	        WebFormAssetCollection assets = _webProject.AssetManager.GetAllFormAssets();
	        foreach (WebFormAsset asset in assets) {
	        	if (String.IsNullOrEmpty(asset.ActionUrl) || asset.ActionUrl.Contains("forms-backend.example")) {
	        		asset.ActionUrl = "http://www.forms-backend.example/modules/10.0/Backend/SendEMails/UTF-8/Index.aspx";
	        		asset.Store();
	        	}
	        }        	
       }

        /// <summary>
        /// Runs the version 10 script syntax rewrite, as steps 140 and 141 also do.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion137() {
			new FromV10.WebProjectUpgradeHelper(_webProject).ReplaceScriptSyntax();
        }

        /// <summary>
        /// Adds a UI name to attributes if missing. Step 143 replays this.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion138() {
            if (! _webProject.DataQuerier.ContainsTableColumn("[Attribute]", "[UIName]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Attribute] \r\n" +
                                                        "					ADD [UIName] $(text)(255)");
            }
        }

        /// <summary>
        /// Adds a UI name to asset categories if missing. Step 143 replays this.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion139() {
            if (! _webProject.DataQuerier.ContainsTableColumn("[AssetCategory]", "[UIName]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [AssetCategory] \r\n" +
                                                        "					ADD [UIName] $(text)(255)");
            }
        }

        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion140() {
        	new FromV10.WebProjectUpgradeHelper(_webProject).ReplaceScriptSyntax();
        }

        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion141() {
        	new FromV10.WebProjectUpgradeHelper(_webProject).ReplaceScriptSyntax();
        }

        /// <summary>
        /// Step 143 runs first, then meta attributes are copied with the info sink. Setting the
        /// flag lets step 167 adjust the form script URLs later in this same run.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private void performUpdateToVersion142() {
			performUpdateToVersion143();//force perform now!
            // copy non _pix values to _pix
			new FromV10.WebProjectUpgradeHelper(_webProject).CopyMetaAttributes(_upgradeInfoSink);
			
			// current form script does at the moment barely work with current attribute values, so need to tell it to perform a manual fade in.
			_mustAdjustFormMultilineHeight = true;
        }
        #endregion
        #region Versions 11

        /// <summary>
        /// For non-widget projects, steps 153 and 155 run before the numbered steps. Step 153
        /// itself calls 155, so 155 runs twice.
        /// </summary>
        private void performOneTimeUpdateBeforeV11() {
        	if (! _webProject.IsWidgetWebProject) {
	            performUpdateToVersion153();//force perform now!
				performUpdateToVersion155();//force perform now!
        	}
        }
        
        /// <summary>
        /// Step 121 runs for every project; the layout and template work below runs only for
        /// non-widget projects. Afterwards, for every project, the web path rename is checked and a
        /// full rebuild is marked.
        /// </summary>
        private void performOneTimeUpdateAfterV11() {

			performUpdateToVersion121();//force perform now!
			
        	if (! _webProject.IsWidgetWebProject) {
        		
				// Checks the shared guard, so article fields are not adjusted again if step 163 or
				// 164 already did it.
				if (! _didAdjustFields) {
					new ArticleFieldsAdjuster(_webProject).AdjustFields();
					_didAdjustFields = true;
				}
			    
				// enable hourly file backup, but don't run until the tasks are set up.
			    if (IsMajorVersionUpgrade) {
			    	new ProjectBackupController(_webProject, null, _host).MarkScheduledBackupCreated();
			    }

			    // An existing layout's name is logged. A layout that is defined but missing
			    // produces a warning, but only when a sink was given.
			    if (_webProject.SettingsLayout.ExistsLayout) {
			    	Layout layout = _webProject.SettingsLayout.Layout;
			    	LogCentral.Current.LogInfo(layout.Name);
			    }
			    else if (_webProject.SettingsLayout.IsLayoutDefined && ! _webProject.SettingsLayout.ExistsLayout && _upgradeInfoSink != null) {
			    	string message = string.Format(WebUpgradingResources.LayoutNotFound, _webProject.SettingsLayout.LayoutFolderName);
			    	_upgradeInfoSink.LogWarning(message);
			    }

			    // Template modifications are applied twice, through LayoutController and then
			    // TemplateRefreshController, both with ForceAllow.
			    new LayoutController().HighLevelApplyTemplateModificationsToWebProject(_host, _webProject, OverrideAllowApplyLayout.ForceAllow);
			    TemplateRefreshController refreshController = new TemplateRefreshController(_host, _webProject, _webProject.TemplateProjectsManager);
			    refreshController.ApplyTemplateModificationsToWebProject(true, OverrideAllowApplyLayout.ForceAllow);
        	}

        	// The web path rename check runs with false as its second argument, as in step 154.
        	FromV11.WebProjectUpgradeHelper.CheckRenameWebPathFromVersion10(new ZlpFileOrDirectoryInfo(_webProject.ProjectFolderPath), false);
        	// Marks the whole project for rebuild with all store information.
        	_webProject.DependencyManager.SetWebProjectRebuildAll(StoreInformation.All);
        }


        /// <summary>
        /// Replaces page item and asset versioning with the current values stored on the main rows.
        /// Step 155 runs first. Missing columns are added and the current version's values copied
        /// in. Views are dropped before the versioning and workflow columns and tables, then
        /// rebuilt after the template projects are upgraded. Steps 136 and 142 call this step as
        /// well.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion143() {
			performUpdateToVersion155();
			
			// new: create view column "SortDate" for retrieving date which should be displayed. also used for intelligent yes/no loading to database backend.  
            if (! _webProject.DataQuerier.ContainsTableColumn("[Asset]", "[DateModified]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] \r\n" +
                                                        "					ADD [DateModified] DATETIME");
            }
            // new: for fulltext search indexing
            if (! _webProject.DataQuerier.ContainsTableColumn("[Asset]", "[Description]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] \r\n" +
                                                        "					ADD [Description] $(memo)");
            }
            // new: for fulltext search indexing
            if (! _webProject.DataQuerier.ContainsTableColumn("[Asset]", "[Value]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] \r\n" +
                                                        "					ADD [Value] $(memo)");
            }
            // new: for fulltext search indexing
            if (! _webProject.DataQuerier.ContainsTableColumn("[Asset]", "[Value2]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] \r\n" +
                                                        "					ADD [Value2] $(text)(50)");
            }
            // new: added for asset sorting in UI
            if (! _webProject.DataQuerier.ContainsTableColumn("[Asset]", "[SourceFolderAbsolute]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] \r\n" +
                                                        "					ADD [SourceFolderAbsolute] $(memo)");
            }
            // new: store the original storing settings for NOT OVERWRITING distributed assets
            if (! _webProject.DataQuerier.ContainsTableColumn("[Asset]", "[Settings]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] \r\n" +
                                                        "					ADD [Settings] $(memo)");
            }
            // new: store the list dynamically selected by the user for distribution
            if (! _webProject.DataQuerier.ContainsTableColumn("[Asset]", "[DynamicSettings]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] \r\n" +
                                                        "					ADD [DynamicSettings] $(memo)");
            }
            // new: to find out which assets have dynamic linking active.
            if (! _webProject.DataQuerier.ContainsTableColumn("[Asset]", "[IsDynamicallyLinked]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] \r\n" +
                                                        "					ADD [IsDynamicallyLinked] BIT");
            }
            
            // The copy needs [VersionCurrentID], so it runs only while that column exists, before
            // it is dropped below. For each asset, the version row is the one linked to the asset
            // and matching its current version ID. An asset without such a row keeps its values.
            if (_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[VersionCurrentID]")) {
	            DataTable assettable = _webProject.DataQuerier.ExecuteTable("SELECT ID, VersionCurrentID FROM [Asset]");
	            if (assettable != null && assettable.Rows.Count > 0)
	            	foreach (DataRow assetrow in assettable.Rows) {
		            	DataRow versionrow = _webProject.DataQuerier.ExecuteRow(string.Format("SELECT * FROM [AssetVersion] WHERE [VersionAssociatedID]={0} AND [ID]={1}", assetrow["ID"], ConvertHelper.ToInt32(assetrow["VersionCurrentID"])));
		            	if (versionrow != null) {
			            	using (IAdoNetUpdater updater = _webProject.DataQuerier.CreateUpdater()) {
			            		updater.Open("SELECT * FROM [Asset] WHERE [ID]=@ID", _webProject.DataQuerier.CreateParameterCollection(_webProject.DataQuerier.CreateParameter("@ID", assetrow["ID"], DbType.Int32)));
			            		
			            		// The updater was opened on the asset's own ID, so this row is
			            		// that asset's row.
			            		DataRow mylatestrow = updater.CheckGetOrAddNewRow();
			            		mylatestrow["DateModified"] = versionrow["VersionModifiedDate"];
			            		mylatestrow["Description"] = versionrow["Description"];
			            		mylatestrow["Value"] = versionrow["Value"];
			            		mylatestrow["Value2"] = versionrow["Value2"];
			            		mylatestrow["SourceFolderAbsolute"] = versionrow["SourceFolderAbsolute"];
			            		mylatestrow["DynamicSettings"] = versionrow["DynamicSettings"];
			            		mylatestrow["Settings"] = versionrow["Settings"];
			            		mylatestrow["IsDynamicallyLinked"] = versionrow["IsDynamicallyLinked"];
			            		
			            		updater.Update();
			            	}
		            	}
	            	}	            
            }
						
			// At least drop these two views here already.
            new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropView("AssetVersionAllView");
            new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropView("AssetVersionCurrentView");
            new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropView("AssetVersionLatestView");
            new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropView("AssetVersionView");
            new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropView("PageItemVersionAllView");
            new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropView("PageItemVersionCurrentView");
            new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropView("PageItemVersionLatestView");
            new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropView("PageItemVersionView");

            if (_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[WorkflowState]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] DROP COLUMN [WorkflowState]");
            }
            if (_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[VersionCurrentID]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] DROP COLUMN [VersionCurrentID]");
            }
            if (_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[VersionLatestID]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] DROP COLUMN [VersionLatestID]");
            }
            if (_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[TopWorkflowStackItemID]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] DROP COLUMN [TopWorkflowStackItemID]");
            }
            if (_webProject.DataQuerier.ContainsTableColumn("[Asset]", "[TopWorkflowHistoryItemID]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Asset] DROP COLUMN [TopWorkflowHistoryItemID]");
            }
            if (_webProject.DataQuerier.ContainsTableColumn("[AssetCategory]", "[WorkflowInstanceUniqueID]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [AssetCategory] DROP COLUMN [WorkflowInstanceUniqueID]");
            }
            if (_webProject.DataQuerier.ContainsTableColumn("[AssetCategory]", "[WorkflowDisabled]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [AssetCategory] DROP COLUMN [WorkflowDisabled]");
            }
            
			// page changes
            if (_webProject.DataQuerier.ContainsTableColumn("[Page]", "[WorkflowInstanceUniqueID]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Page] DROP COLUMN [WorkflowInstanceUniqueID]");
            }
            // [SitemapFlag] is added here if missing. Step 144 adds it, and creates views, only
            // when it is still absent.
            if (! _webProject.DataQuerier.ContainsTableColumn("[Page]", "[SitemapFlag]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Page] \r\n" +
                                                        "					ADD [SitemapFlag] BIT");
            }
            
            if (_webProject.DataQuerier.ContainsTableColumn("[Page]", "[WorkflowDisabled]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Page] DROP COLUMN [WorkflowDisabled]");
            }
			
			// page item version changes

            if (! _webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[Name]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [PageItem] \r\n" +
                                                        "					ADD [Name] $(memo)");
            }
            // catch up on some missed columns (equal for asset, and now also for paragraph)
            if (! _webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[FieldValues]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [PageItem] \r\n" +
                                                        "					ADD [FieldValues] $(memo)");
            }
            // need Excerpt for RSS 2.0 feed output for the time being.
            if (! _webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[Excerpt]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [PageItem] \r\n" +
                                                        "					ADD [Excerpt] $(memo)");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[Index]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [PageItem] \r\n" +
                                                        "					ADD [Index] $(memo)");
            }
            if (! _webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[RssFlag]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [PageItem] \r\n" +
                                                        "					ADD [RssFlag] BIT");
            }
			// new for retrieving the newest date which should be displayed to users.
            if (! _webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[DateModified]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [PageItem] \r\n" +
                                                        "					ADD [DateModified] DATETIME");
            }
			// new for retrieving the newest user name which should be displayed to users.
            if (! _webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[UserNameModified]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [PageItem] \r\n" +
                                                        "					ADD [UserNameModified] $(text)(50)");
            }

            
            // Same copy for page items: each takes name, fields, excerpt, index, RSS flag, date
            // and user from its current version row, before [VersionCurrentID] is dropped below.
            if (_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[VersionCurrentID]")) {
	            DataTable pagetable = _webProject.DataQuerier.ExecuteTable("SELECT ID, VersionCurrentID FROM [PageItem]");
	            if (pagetable != null && pagetable.Rows.Count > 0)
	            	foreach (DataRow pagerow in pagetable.Rows) {
		            	DataRow versionrow = _webProject.DataQuerier.ExecuteRow(string.Format("SELECT * FROM [PageItemVersion] WHERE [VersionAssociatedID]={0} AND [ID]={1}", pagerow["ID"], ConvertHelper.ToInt32(pagerow["VersionCurrentID"])));
		            	if (versionrow != null) {
			            	using (IAdoNetUpdater updater = _webProject.DataQuerier.CreateUpdater()) {
			            		updater.Open("SELECT * FROM [PageItem] WHERE [ID]=@ID", _webProject.DataQuerier.CreateParameterCollection(_webProject.DataQuerier.CreateParameter("@ID", pagerow["ID"], DbType.Int32)));
			            		
			            		DataRow mylatestrow = updater.CheckGetOrAddNewRow();
			            		mylatestrow["DateModified"] = versionrow["VersionModifiedDate"];
			            		mylatestrow["Name"] = versionrow["Name"];
			            		mylatestrow["FieldValues"] = versionrow["FieldValues"];
			            		mylatestrow["Excerpt"] = versionrow["Excerpt"];
			            		mylatestrow["Index"] = versionrow["Index"];
			            		mylatestrow["RssFlag"] = versionrow["RssFlag"];
			            		mylatestrow["UserNameModified"] = versionrow["VersionModifiedUserName"];
			            		
			            		updater.Update();
			            	}
		            	}
	            	}	            
            }
            
                        
		    // Replace the old long workflow index with a smaller one.
            if (_webProject.DataQuerier.ContainsIndex("[PageItem]", "[_index478593745894375897]")) {
                _webProject.DataQuerier.ExecuteNonQuery("DROP INDEX [_index478593745894375897] ON [PageItem]");
				_webProject.DataQuerier.ExecuteNonQuery("CREATE INDEX [_index478593745894375897] \r\n" +
														"					ON [PageItem] \r\n" +
														"					(\r\n" +
														"						[PageID] ASC,\r\n" +
														"						[Area], \r\n" +
														"						[DontCache],\r\n" +
														"						[Active]\r\n" +
														"					) ");
            }
            
            // Replace the old long index with a smaller one.
            if (_webProject.DataQuerier.ContainsIndex("[PageItem]", "[_dta_index_PageItem_83_1797581442__K21_1_2]")) {
                _webProject.DataQuerier.ExecuteNonQuery("DROP INDEX [_dta_index_PageItem_83_1797581442__K21_1_2] ON [PageItem]");
				_webProject.DataQuerier.ExecuteNonQuery("CREATE INDEX [_dta_index_PageItem_83_1797581442__K21_1_2] \r\n" +
														"					ON [PageItem] \r\n" +
														"					(\r\n" +
														"						[ID], \r\n" +
                                                        "                        [PageID]\r\n" +
														"					) ");
            }

            // Drop constraint where possible, who ever gave it that name?
            new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropConstraint("[PageItem]", "[DF__PageItem__Workfl__42E1EEFE]");
            // Drop constraint where possible, who ever gave it THIS name?
            new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropConstraint("[PageItem]", "[DF__PageItem__Workfl__1A14E395]");
            
            if (_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[WorkflowState]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [PageItem] DROP COLUMN [WorkflowState]");
            }
            if (_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[VersionCurrentID]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [PageItem] DROP COLUMN [VersionCurrentID]");
            }
            if (_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[VersionLatestID]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [PageItem] DROP COLUMN [VersionLatestID]");
            }
            if (_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[TopWorkflowStackItemID]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [PageItem] DROP COLUMN [TopWorkflowStackItemID]");
            }
            if (_webProject.DataQuerier.ContainsTableColumn("[PageItem]", "[TopWorkflowHistoryItemID]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [PageItem] DROP COLUMN [TopWorkflowHistoryItemID]");
            }

            new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropView("AssetVersionAllView");
            new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropView("AssetVersionCurrentView");
            new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropView("AssetVersionLatestView");
            new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropView("AssetVersionView");
            new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropView("PageItemVersionAllView");
            new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropView("PageItemVersionCurrentView");
            new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropView("PageItemVersionLatestView");
            new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).SafeDropView("PageItemVersionView");

            // The version and workflow tables are dropped only after their data has been copied
            // and the views referring to the version tables dropped.
            if (_webProject.DataQuerier.ContainsTable("[AssetVersion]"))
                _webProject.DataQuerier.ExecuteNonQuery("DROP TABLE [AssetVersion]");
            if (_webProject.DataQuerier.ContainsTable("[PageItemVersion]"))
                _webProject.DataQuerier.ExecuteNonQuery("DROP TABLE [PageItemVersion]");
            if (_webProject.DataQuerier.ContainsTable("[WorkflowHistoryItem]"))
                _webProject.DataQuerier.ExecuteNonQuery("DROP TABLE [WorkflowHistoryItem]");
            if (_webProject.DataQuerier.ContainsTable("[WorkflowStackItem]"))
                _webProject.DataQuerier.ExecuteNonQuery("DROP TABLE [WorkflowStackItem]");

            // Template projects are upgraded before the views are created again.
            CoreUpgradeController.UpgradeAllTemplateProjects(_upgradeInfoSink, _host, _webProject, false, _progress);
            
            // UPDATE views
            new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).CreateViews();

		    // Steps 138 and 139 run here.
		    performUpdateToVersion138();//force perform now!
            performUpdateToVersion139();//force perform now!

            // "CREATE TABLE"
            // version 12 alpha to RC
            new ParagraphUpgradeHelper(_webProject, _progress).CreateParagraphTables();
            // The URL rewrite info table is created after the paragraph tables.
            new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).CreatePageUrlRewriteInfoTable();

            new FromV10.WebProjectUpgradeHelper(_webProject).CopyMetaAttributes(_upgradeInfoSink);

			
			return false;
        }


        /// <summary>
        /// Only when [SitemapFlag] is missing: the column is added, views are recreated and base
        /// paths recalculated.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion144() {
            if (! _webProject.DataQuerier.ContainsTableColumn("[Page]", "[SitemapFlag]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Page] \r\n" +
                                                        "					ADD [SitemapFlag] BIT");

                new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).CreateViews();

				// recalculate base paths!
                new ProjectRecalculator(_webProject).Recalculate();
            }
			return false;
        }

        /// <summary>
        /// Recreates paragraph tables and recalculates base paths.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion145() {
			// "CREATE TABLE"
            new ParagraphUpgradeHelper(_webProject, _progress).CreateParagraphTables();

			// recalculate base paths!
            new ProjectRecalculator(_webProject).Recalculate();
			
			return false;
        }

        /// <summary>
        /// Pages with a null sitemap flag get false, so the flag has a value on every row.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion146() {
            _webProject.DataQuerier.ExecuteNonQuery("UPDATE [Page] \r\n" +
                                                    "				SET [SitemapFlag]=$(false) \r\n" +
                                                    "				WHERE [SitemapFlag] IS NULL");

			return false;
        }
        
        /// <summary>
        /// Drops [ChangeLog], created by step 61, if present.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion147() {
			// delete the change log table
            if (_webProject.DataQuerier.ContainsTable("[ChangeLog]")) {
                _webProject.DataQuerier.ExecuteNonQuery("DROP TABLE [ChangeLog]");
            }
			
			return false;
        }

        /// <summary>
        /// Removes all publishing servers but the primary one.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion148() {
            _webProject.SettingsPublishing.LegacyDeleteNonPrimaryPublishingServers();
			return false;
        }
        
        /// <summary>
        /// Moves the template link settings out of the combined [WebSettingsXml] setting. This
        /// happens only when that XML is non-empty and [templateLinkSettings] is still empty, so a
        /// rerun does not overwrite earlier results. Loading afterwards gives either the migrated
        /// or the existing settings.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion149() {
        	// the settings file attribute "WebSettingsXml" must exist here. Also this is way before 10 SR1.
        	string webSettingsXml = _webProject.SettingsDynamic["WebSettingsXml"] as string;
        	if (! String.IsNullOrEmpty(webSettingsXml)) {
	        	// 	can be set to null, so check if it has already been migrated for migrating user's sake
	        	string templateLinkSettingsXml = _webProject.SettingsDynamic["templateLinkSettings"] as string;
	        	if (String.IsNullOrEmpty(templateLinkSettingsXml)) {
		        	_webProject.SettingsDynamic["templateLinkSettings"] = FromV11.WebProjectUpgradeHelper.ConvertOldTemplateLinkSettingsXmlToNew(webSettingsXml);
		        	_webProject.SettingsDynamic.Flush();
	        	}
        	}
			// load settings, they will come out empty (if not already present) or with the migrated data (if previously empty)
			_webProject.SettingsTemplateLink.Load();

			return false;
        }
		
        /// <summary>
        /// Builds a new settings document from the old combined XML and keeps only the layout
        /// folder name. For example, `&lt;settings&gt;&lt;general
        /// DesktopLayoutFolderName="Blue"/&gt;&lt;/settings&gt;` becomes `&lt;settings
        /// layoutFolderName="Blue" /&gt;`.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion150() {
        	string webSettingsXml = _webProject.SettingsDynamic["WebSettingsXml"] as string;
        	if (! String.IsNullOrEmpty(webSettingsXml)) {
	        	// 	can be set to null, so check if it has already been migrated for migrating user's sake
	        	string layoutSettings = _webProject.SettingsDynamic["layoutSettings"] as string;
	        	if (String.IsNullOrEmpty(layoutSettings)) {
		        	// there will be only one setting which resides in the general file!
		        	XmlDocument doc = new XmlDocument();
		        	doc.LoadXml(webSettingsXml);
		        	XmlDocument newdoc = new XmlDocument();
		        	XmlElement newrootrelement = newdoc.CreateElement("settings");
					newdoc.AppendChild(newrootrelement);
        			
        			// Without a general node, the new document stays a bare `<settings />`. That
        			// string is still stored, so [layoutSettings] is no longer empty and this
        			// migration will not run again.
        			XmlNode generalnode = doc.SelectSingleNode("/settings/general");
        			// need a new one!
		        	if (generalnode != null && generalnode.Attributes != null) {
						string layoutfoldername;
	            		XmlHelper.ReadAttribute(out layoutfoldername, generalnode.Attributes["DesktopLayoutFolderName"]);
			        	XmlAttribute attr = newdoc.CreateAttribute("layoutFolderName");
						newrootrelement.Attributes.Append(attr);
						attr.InnerText = layoutfoldername;
					}
		        	
		        	// Flushed right after assignment so that the Load call below reads the
		        	// migrated value.
		        	_webProject.SettingsDynamic["layoutSettings"] = newdoc.OuterXml;
		        	_webProject.SettingsDynamic.Flush();
	        	}
        	}
			// load settings, they will come out empty (if not already present) or with the migrated data (if previously empty)
			_webProject.SettingsLayout.Load();

			return false;
        }
        
        /// <summary>
        /// Copies every /settings/publishservers/server node, with its children, under a new
        /// settings root as [publishingSettings]. The settings are then loaded, pruned to the
        /// primary server, and stored.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion151() {
        	string webSettingsXml = _webProject.SettingsDynamic["WebSettingsXml"] as string;
        	if (! String.IsNullOrEmpty(webSettingsXml)) {
	        	// 	can be set to null, so check if it has already been migrated for migrating user's sake
	        	string publishingSettings = _webProject.SettingsDynamic["publishingSettings"] as string;
	        	if (String.IsNullOrEmpty(publishingSettings)) {
		        	// there will be only one setting which resides in the general file!
		        	XmlDocument doc = new XmlDocument();
		        	doc.LoadXml(webSettingsXml);
		        	XmlDocument newdoc = new XmlDocument();
		        	XmlElement newrootrelement = newdoc.CreateElement("settings");
					newdoc.AppendChild(newrootrelement);
        			
        			XmlNodeList servers = doc.SelectNodes("/settings/publishservers/server");
		        	if (servers != null) {
			        	foreach (XmlNode server in servers) {
		        			// ImportNode with true copies the whole subtree into the new document,
		        			// because a node from one XmlDocument cannot be appended to another
		        			// directly.
		        			XmlNode newnode = newdoc.ImportNode(server, true);
			        		newrootrelement.AppendChild(newnode);
			        	}
					}
		        	
		        	_webProject.SettingsDynamic["publishingSettings"] = newdoc.OuterXml;
		        	_webProject.SettingsDynamic.Flush();
	        	}
        	}
			// load settings, they will come out empty (if not already present) or with the migrated data (if previously empty)
			_webProject.SettingsPublishing.Load();
			// delete obsolete ones
			_webProject.SettingsPublishing.LegacyDeleteNonPrimaryPublishingServers();
			// store
			_webProject.SettingsPublishing.Store();

			return false;
        }
        
        /// <summary>
        /// Builds an output settings document holding only the output base folder. A general node
        /// with OutputBaseFolder="out" becomes `&lt;settings outputBaseFolder="out" /&gt;`.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion152() {
        	string webSettingsXml = _webProject.SettingsDynamic["WebSettingsXml"] as string;
        	if (! String.IsNullOrEmpty(webSettingsXml)) {
	        	// 	can be set to null, so check if it has already been migrated for migrating user's sake
	        	string outputSettings = _webProject.SettingsDynamic["outputSettings"] as string;
	        	if (String.IsNullOrEmpty(outputSettings)) {
		        	// there will be only one setting which resides in the general file!
		        	XmlDocument doc = new XmlDocument();
		        	doc.LoadXml(webSettingsXml);
		        	XmlDocument newdoc = new XmlDocument();
		        	XmlElement newrootrelement = newdoc.CreateElement("settings");
					newdoc.AppendChild(newrootrelement);
        			
        			XmlNode generalnode = doc.SelectSingleNode("/settings/general");
        			// need a new one!
		        	if (generalnode != null && generalnode.Attributes != null) {
						string outputfolder;
	            		XmlHelper.ReadAttribute(out outputfolder, generalnode.Attributes["OutputBaseFolder"]);
			        	XmlAttribute attr = newdoc.CreateAttribute("outputBaseFolder");
						newrootrelement.Attributes.Append(attr);
						attr.InnerText = outputfolder;
					}
		        	
		        	_webProject.SettingsDynamic["outputSettings"] = newdoc.OuterXml;
		        	_webProject.SettingsDynamic.Flush();
	        	}
        	}
			// load settings, they will come out empty (if not already present) or with the migrated data (if previously empty)
			_webProject.SettingsLayout.Load();

			return false;
        }
        
        /// <summary>
        /// Views are recreated only when [HideInTree] is added. Step 155 runs at the end either
        /// way.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion153() {
        	// beta 13 -> beta 14 also is here.
            if (! _webProject.DataQuerier.ContainsTableColumn("[Page]", "[HideInTree]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Page] \r\n" +
                                                        "					ADD [HideInTree] BIT");

                new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).CreateViews();
            }

			performUpdateToVersion155();//force perform now!
			return false;
        }
        
        /// <summary>
        /// Makes sure the www address attribute exists, then runs the web path rename check.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion154() {
        	// beta 14 -> beta 15 also is here.
        	
			// make sure the web www address is there in the general attributes.
        	// From version 8 throughout 12 beta-14 this could accidentally been left out.
			new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).CheckEnsureHasWwwAddress();
						

			FromV11.WebProjectUpgradeHelper.CheckRenameWebPathFromVersion10(new ZlpFileOrDirectoryInfo(_webProject.ProjectFolderPath), false);
			
			return false;
        }

        /// <summary>
        /// Adds [SeoKeywords] and recreates the views when the column was missing. Steps 143, 153
        /// and performOneTimeUpdateBeforeV11 call this.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion155() {

            if (! _webProject.DataQuerier.ContainsTableColumn("[Page]", "[SeoKeywords]")) {
                _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Page] \r\n" +
                                                        "					ADD [SeoKeywords] $(text)(255)");

                new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).CreateViews();
            }

			return false;
        }

        /// <summary>
        /// Turns inline editing on in the general settings and stores them. Step 189 calls this.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion156() {

			_webProject.SettingsGeneral.UseInlineEditing = true;
			_webProject.SettingsGeneral.Store();
        	
			return false;
        }
        
        /// <summary>
        /// Tries to add a primary key on [Permission].[ID]. A DbException is logged as a warning
        /// and the step still finishes.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion157() {
			// add primary key to Permissions table
			try {
				_webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [Permission] ADD CONSTRAINT PrimaryKey PRIMARY KEY ([ID])");
			}
			catch (DbException ex) {
				LogCentral.Current.LogWarn("Ignoring SQL exception when trying to add primary key to Permissions table.", ex);
			}
				
			return false;
        }

        /// <summary>
        /// Drops [ConvertToPdf] from render jobs, which step 62 added, if present.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion158() {
			// remove ConvertToPdf from RenderFileOperationJob, is not used.
			if (_webProject.DataQuerier.ContainsTableColumn("[RenderFileOperationJob]", "[ConvertToPdf]")) {
	            _webProject.DataQuerier.ExecuteNonQuery("ALTER TABLE [RenderFileOperationJob] DROP COLUMN [ConvertToPdf]");
			}
				
			return false;
        }

        /// <summary>
        /// Non-widget projects only. Step 121 runs, similar styles shared with the widgets project
        /// are deleted and the count logged, and all template projects are upgraded. Each linked
        /// template project's XML file is then edited directly.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion159() {
			if (! _webProject.IsWidgetWebProject) {
				
				performUpdateToVersion121();
				// rerun the fixed query to remove similar styles from the widget web project templates so that they don't show up in the UI when switching between web project and widget project.
	            int removed = new SimilarArticleStylesDeleter(_host, _webProject, _webProject.WidgetsWebProject).DeleteSimilarStyles(true);
	            
	            LogCentral.Current.LogInfo(String.Format("Removed {0} similar styles from web project.", removed));
	
	            
			    CoreUpgradeController.UpgradeAllTemplateProjects(null, _host, _webProject, false, null);//force to upgrade all template projects so we can remove the InlineEditingArea!
	            foreach (WebSettingsTemplateLink templatelink in _webProject.SettingsTemplateLink.TemplateLinks) {
	                // Only template links whose folder exists are processed.
	                if (templatelink.TemplateFolder != null && templatelink.TemplateFolder.Exists) {
	                    TemplateProject templateproject = templatelink.GetTemplateProject();
						XmlDocument doc = new XmlDocument();
						doc.Load(templateproject.XmlFilePath);
						// Selects every text element named ArticleArea with type Text under
						// /template/texts. Each is removed from its parent and the file saved,
						// then the template project is reloaded from disk.
						XmlNodeList nodes = doc.SelectNodes("/template/texts/text[@name='ArticleArea' and @type='Text']");
						if (nodes != null) {
							foreach (XmlNode node in nodes) {
								if (node.ParentNode != null) {
									node.ParentNode.RemoveChild(node);
								}
							}
							doc.Save(templateproject.XmlFilePath);
						}
	                    templateproject.Reload();
	                }
	            }
			}
			return false;
        }

        /// <summary>
        /// Non-widget projects only. The layout settings migration of step 150 runs again, then the
        /// own global layout is moved into the local layouts folder, then the version 10 templates
        /// are checked.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion160() {
            if (! _webProject.IsWidgetWebProject) {
		        performUpdateToVersion150();//force
			    new FromV09.WebProjectUpgradeHelper(_host, _webProject, _originalWebProjectFolderPath).CheckMoveGobalOwnLayoutToLocalLayoutsFolder();
			    new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).CheckInsertAndModifyV10Templates();
            }
			return false;
        }

        /// <summary>
        /// Makes sure every local layout has a variant. Step 169 replays this.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion161() {
            if (! _webProject.IsWidgetWebProject) {
				new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).CheckEnsureEveryLocalLayoutHasAVariant();
            }
			return false;
        }
        
        /// <summary>
        /// Non-widget projects only. After the tables are created, the attributes of every page and
        /// project folder are checked for repeated names, and only the one with the highest ID is
        /// kept.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion162() {
            if (! _webProject.IsWidgetWebProject) {
	            new ParagraphUpgradeHelper(_webProject, _progress).CreateParagraphTables();
	            new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).CreatePageUrlRewriteInfoTable();
				
				// Kopien vermeiden durch Löschung aller aber neuesten gleich benannten Attribute. Sofern nämlich die neuen Attribute vom Frameworker kommen und die alten nicht gelöscht werden, existieren in jeder Site immer gleich zwei Werte pro Attribut!
				List<WebPage> allpages = new List<WebPage>(_webProject.PageManager.GetAllPagesDeep(PageRetrieveActiveMode.ActiveAndInactive, PageRetrieveDirtyMode.DirtyAndClean, StoreInformation.All));
				allpages.AddRange(_webProject.PageManager.GetAllProjectFolders().ToArray());
				foreach (WebPage page in allpages) {
		            WebAttributeCollection attrs = _webProject.AttributeManager.GetAttributes(page);
		            // The sort puts the highest ID first, so the first name seen is the newest.
		            // With IDs 3 "a", 7 "a" and 5 "b", the order becomes 7, 5, 3: 7 and 5 are kept
		            // and 3 is deleted.
		            attrs.Sort(delegate(WebAttribute x, WebAttribute y) { return -x.ID.CompareTo(y.ID); });
		            
		            List<string> used = new List<string>();
		            foreach (WebAttribute attr in attrs) {
		            	if (used.Contains(attr.Name))
		            		attr.Delete();
		            	else
		            		used.Add(attr.Name);
		            }
				}
			}
			return false;
        }
        
        /// <summary>
        /// Replays step 179, then adjusts article fields unless the shared guard shows it was
        /// already done.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion163() {
            performUpdateToVersion179();

            if (! _didAdjustFields) {
				new ArticleFieldsAdjuster(_webProject).AdjustFields();
				_didAdjustFields = true;
            }
            return false;
        }

        /// <summary>
        /// Same as step 163.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion164() {
            performUpdateToVersion179();

			if (! _didAdjustFields) {
				new ArticleFieldsAdjuster(_webProject).AdjustFields();
				_didAdjustFields = true;
			}
			
            return false;
        }

        
        /// <summary>
        /// Copies a value from its plain key to the key prefixed with the field name, only when the
        /// prefixed value is empty and the plain value is not. For field "News" and suffix "Count",
        /// with ElementValues["Count"] = "5" and no "NewsCount", "NewsCount" becomes "5" and
        /// anythingChanged is set.
        /// </summary>
        static void checkSetFieldDef(ref bool anythingChanged, WebArticle article, NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.WebStyleFieldDefinitionBase fieldDefinition, string suffix) {
        	string name = fieldDefinition.Name;
			string oldValue = ConvertHelper.ToString(article.ElementValues[suffix]);
			string newValue = ConvertHelper.ToString(article.ElementValues[name+suffix]);

			if (String.IsNullOrEmpty(newValue) && ! String.IsNullOrEmpty(oldValue)) {
				article.ElementValues[name+suffix] = article.ElementValues[suffix];
				anythingChanged = true;
			}
        }
        
        /// <summary>
        /// Recreates the tables, then visits every active or inactive article. For each of its
        /// style's field definitions of the WebArticleOverview type, the twelve suffixes are copied
        /// onto that field's own keys. An article is stored only if something changed.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion165() {

            new ParagraphUpgradeHelper(_webProject, _progress).CreateParagraphTables();
            new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).CreatePageUrlRewriteInfoTable();
            

            IEnumerable<WebArticle> articles = _webProject.PageItemManager.GetAllArticles(PageItemRetrieveActiveMode.ActiveAndInactive);
			if (articles != null)
	            foreach(WebArticle article in articles) {
	            	if (article != null) {
	            		bool anythingChanged = false;
	            		WebStyleBase style = article.ElementStyle;
	            		if (style != null) {
		            		foreach(NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.WebStyleFieldDefinitionBase fd in style.FieldDefinitions) {
		            			if (fd.FieldType == NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.StyleFieldType.WebArticleOverview) {
									checkSetFieldDef(ref anythingChanged, article, fd, "DateBegin");
									checkSetFieldDef(ref anythingChanged, article, fd, "DateEnd");
									checkSetFieldDef(ref anythingChanged, article, fd, "Area");
									checkSetFieldDef(ref anythingChanged, article, fd, "Count");
									checkSetFieldDef(ref anythingChanged, article, fd, "SortField");
									checkSetFieldDef(ref anythingChanged, article, fd, "SortDescending");
									checkSetFieldDef(ref anythingChanged, article, fd, "SqlFilter");
									checkSetFieldDef(ref anythingChanged, article, fd, "SqlSort");
									checkSetFieldDef(ref anythingChanged, article, fd, "Pages");
									checkSetFieldDef(ref anythingChanged, article, fd, "EnhancedPages");
									checkSetFieldDef(ref anythingChanged, article, fd, "Filter");
									checkSetFieldDef(ref anythingChanged, article, fd, "Sort");
		            			}
		            		}
	            		}
	            		if (anythingChanged)
	            			article.Store();
	            	}
	            }
	            
            return false;
        }
        
        /// <summary>
        /// Warns about non-UTF-8 content. Without a defined layout, layout changes are then
        /// disallowed, either when they were never changed by hand or when this is a major upgrade.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion166() {
            
            new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).CheckWarnNonUtf8();

			// upgrade to the new project settings layout system
            if (! _webProject.SettingsLayout.IsLayoutDefined) {
                if (! _webProject.SettingsGeneral.EverManuallyChangedAllowChangingOfLayout || IsMajorVersionUpgrade) {
                    _webProject.SettingsGeneral.AllowChangingOfLayout = false;
                }
            }
            return false;
        }
        
        /// <summary>
        /// Runs the form script URL adjustment once, only if step 142 set the flag earlier in this
        /// run, and clears the flag.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion167() {
          if (_mustAdjustFormMultilineHeight) {
        	_mustAdjustFormMultilineHeight = false;
        	new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).AdjustFormScriptUrls();
          }
          return false;
        }

        /// <summary>
        /// Returns the result of the default folder asset check, which doUpgradeDatabase turns into
        /// a boolean to decide on the after hooks.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion168() {
            return FromV09.WebProjectUpgradeHelper.CheckAddDefaultFolderAssets(_webProject);
        }
        
        /// <summary>
        /// Runs step 161 first. A non-widget project with a present layout but no variant file name
        /// gets the standard variant name stored.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion169() {
	        performUpdateToVersion161();//force perform now!
	        
	        if (! _webProject.IsWidgetWebProject && _webProject.SettingsLayout.IsLayoutDefined && _webProject.SettingsLayout.ExistsLayout && String.IsNullOrEmpty(_webProject.SettingsLayout.VariantFileName)) {
		        // update layout to standard and store! we have eventually imported a version. this way the project does not fail on the next migration(because variant filename is empty and therefore null when calling get Variant!)
		        _webProject.SettingsLayout.VariantFileName = NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Snapshots.LayoutSnapshot.StandardName;
		        _webProject.SettingsLayout.Store();
	        }
			return false;
        }

        /// <summary>
        /// Makes [ID] the primary key of both job tables where it is not one yet, then recreates
        /// the paragraph and URL rewrite tables.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion170() {
        	// create primary keys for all jobs. This bit has been forgotten by some customers so put it here too.
			if (! _webProject.DataQuerier.IsPrimaryKeyColumn(_webProject.DataQuerier.ConnectionString, "[PublishFileOperationJob]", "[ID]")) {
				_webProject.DataQuerier.MakePrimaryKeyColumn(_webProject.DataQuerier.ConnectionString, "[PublishFileOperationJob]", "[ID]");
			}
			
			if (! _webProject.DataQuerier.IsPrimaryKeyColumn(_webProject.DataQuerier.ConnectionString, "[RenderFileOperationJob]", "[ID]")) {
				_webProject.DataQuerier.MakePrimaryKeyColumn(_webProject.DataQuerier.ConnectionString, "[RenderFileOperationJob]", "[ID]");
			}

            new ParagraphUpgradeHelper(_webProject, _progress).CreateParagraphTables();
            new FromV11.WebProjectUpgradeHelper(_host, _webProject, _progress, _upgradeInfoSink).CreatePageUrlRewriteInfoTable();

			return false;
        }
        
        /// <summary>
        /// Runs steps 170 and 179, which already prepares every image asset, then prepares every
        /// image asset once more.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion171() {
			performUpdateToVersion170();
			performUpdateToVersion179();

            IEnumerable<WebImageAsset> theImages = _webProject.AssetManager.GetAllImageAssets();
            foreach (WebImageAsset imageAsset in theImages) {
                new ImageUpgradeHelper(imageAsset, _progress).EnsureImagePrepared();
            }

			return false;
        }
        
        /// <summary>
        /// Recreates the paragraph tables only.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion172() {
            new ParagraphUpgradeHelper(_webProject, _progress).CreateParagraphTables();
			return false;
        }

        
        /// <summary>
        /// Converts page items into paragraphs only.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion173() {
        	new ParagraphUpgradeHelper(_webProject, _progress).ConvertPageItems();
			return false;
        }

        
        /// <summary>
        /// Recreates the paragraph tables only.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude=true)] private object performUpdateToVersion174() {
            new ParagraphUpgradeHelper(_webProject, _progress).CreateParagraphTables();
			return false;
        }

        #endregion

        /// <summary>
        /// Counts itself in _instanceCount before anything else, so a second converter made while
        /// this one lives skips the checks and its UpgradeDatabase does nothing.
        /// </summary>
        public WebProjectUpgradeConverter(IUpgradeInfoSink upgradeInfoSink, IRuntimeBusinessLogicHost host, WebProject webProject, bool force, string originalWebProjectFolderPath, Cancelable progress, ILayoutDownloadProcessImplementer layoutDownloader) {
            _instanceCount++;
            _needDecInstanceCount = true;

            _upgradeInfoSink = upgradeInfoSink;
            _host = host;
            _webProject = webProject;
            _force = force;
            _originalWebProjectFolderPath = originalWebProjectFolderPath;
            _progress = progress;
            _layoutDownloader = layoutDownloader;

            // Only the first live instance records the starting version and checks that the
            // project is recent enough.
            if (_instanceCount <= 1) {
                _initialDatabaseVersion = currentDatabaseVersion;

                // A missing version setting reads as 0, which is below 47, so it is rejected.
                // Before throwing, the project folder name is checked for a rename back, and the
                // exception is marked for display in a message box.
                if (currentDatabaseVersion < minimumAllowedDatabaseVersion) {
                    FromV11.WebProjectUpgradeHelper.CheckRenameWebPathBackToVersion10(new ZlpFileOrDirectoryInfo(_webProject.SettingsGeneral.BaseFolder));
                    ApplicationException tooOldException = new ApplicationException(string.Format(WebUpgradingResources.WebProjectTooOldByVersionNumber, currentDatabaseVersion, minimumAllowedDatabaseVersion));
                    MessageExceptionBoxHelper.MarkAsMessageBoxPossible(tooOldException, System.Windows.Forms.MessageBoxIcon.Exclamation, System.Windows.Forms.MessageBoxButtons.OK);
                    throw tooOldException;
                }

                // A second, content-based check through the version 9 helper, with the same rename
                // and message box handling as above.
                if (! new FromV09.WebProjectUpgradeHelper(_host, _webProject, _originalWebProjectFolderPath).IsV09OrGreater()) {
                    FromV11.WebProjectUpgradeHelper.CheckRenameWebPathBackToVersion10(new ZlpFileOrDirectoryInfo(_webProject.SettingsGeneral.BaseFolder));
                    ApplicationException tooOldException = new ApplicationException(string.Format(WebUpgradingResources.WebProjectTooOldByAdditionalChecks, currentDatabaseVersion, minimumAllowedDatabaseVersion));
                    MessageExceptionBoxHelper.MarkAsMessageBoxPossible(tooOldException, System.Windows.Forms.MessageBoxIcon.Exclamation, System.Windows.Forms.MessageBoxButtons.OK);
                    throw tooOldException;
                }
            }
        }

        /// <summary>
        /// Becomes true only when a numbered step is invoked. _anythingDone is also set by the
        /// one-time hooks.
        /// </summary>
        public bool ReallyAnythingDone { get; private set; }

        /// <summary>
        /// Evaluates the database check first. Either check may throw when the project is newer
        /// than this program. The program check can ask for an upgrade even at version 194.
        /// </summary>
        public bool NeedUpgradeDatabase {
            get { return checkNeedUpgradeDatabase(0) || checkNeedUpgradeDatabaseDueToProgram(); }
        }

        private Version latestProgramVersion {
            get { return _host.ApplicationBuildVersion; }
        }

        /// <summary>
        /// The numbered steps begin one above this value, at performUpdateToVersion48.
        /// </summary>
        private static int minimumAllowedDatabaseVersion {
            get { return 47; }
        }

        private int initialDatabaseVersion {
            get { return _initialDatabaseVersion; }
        }

        /// <summary>
        /// Reads the global attribute (no page) named AllowUpgrade, with true supplied to the
        /// conversion as its default.
        /// </summary>
        public bool AllowUpgrade {
            get {
                return ConvertHelper.ToBoolean(_webProject.DataQuerier.ExecuteValue("SELECT [Value] FROM [Attribute] WHERE [PageID] IS NULL AND [Name]='AllowUpgrade'"), true);
            }
        }

        /// <summary>
        /// The setter persists at once, so each finished step is kept on disk even if a later step
        /// fails or the run is cancelled.
        /// </summary>
        private int currentDatabaseVersion {
            get { return ConvertHelper.ToInt32(_webProject.SettingsDynamic["DatabaseVersion"], 0); }
            set {
                _webProject.SettingsDynamic["DatabaseVersion"] = value;
                _webProject.SettingsDynamic.Persist();
            }
        }

        /// <summary>
        /// A missing or empty value gives Version 0.0, which is lower than any build version, so
        /// the program check asks for an upgrade. Text that Version cannot parse throws.
        /// </summary>
        private Version currentProgramVersion {
            get {
                string versionText = ConvertHelper.ToString(_webProject.SettingsDynamic["ProgramVersion"]);
                if (! String.IsNullOrEmpty(versionText)) {
                    return new Version(versionText.Trim());
                }
                return new Version();
            }
            set {
                _webProject.SettingsDynamic["ProgramVersion"] = value == null ? null : value.ToString();
                _webProject.SettingsDynamic.Persist();
            }
        }

        public bool ShouldAskConfirm {
            get { return _webProject != null && ! _webProject.IsWidgetWebProject; }
        }

        /// <summary>
        /// Throws once the running assembly's major version is above 12. Otherwise it is true when
        /// the starting version is at most 170. A non-first instance keeps -1 and so reports true.
        /// </summary>
        public bool IsMajorVersionUpgrade {
            get {
                if (System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major > 12) {
                    throw new Exception("Must adjust major version checking below.");
                }
                return _initialDatabaseVersion <= LatestVersion11DBVersion;
            }
        }

        /// <summary>
        /// Same guard as above, then maps the starting version to 9, 10, 11 or 12 by the three
        /// range constants.
        /// </summary>
        public int MajorUpgradeFromVersion {
            get {
                if (System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major > 12) {
                    throw new Exception("Must adjust major version checking below.");
                }
                if (_initialDatabaseVersion <= LatestVersion9DBVersion) {
                    return 9;
                }
                if (_initialDatabaseVersion <= LatestVersion10DBVersion) {
                    return 10;
                }
                if (_initialDatabaseVersion <= LatestVersion11DBVersion) {
                    return 11;
                }
                return 12;
            }
        }

        /// <summary>
        /// Runs its body once. General settings are stored if any hook or step ran, and the
        /// instance slot is given back once.
        /// </summary>
        void IDisposable.Dispose() {
            if (! _disposed) {
                _disposed = true;

                if (_anythingDone) {
                    _webProject.SettingsGeneral.Store();
                }

                if (_needDecInstanceCount) {
                    _needDecInstanceCount = false;
                    _instanceCount--;
                }
            }
        }

        /// <summary>
        /// Calls the same Dispose body, so a converter that was never disposed still gives back its
        /// instance slot.
        /// </summary>
        ~WebProjectUpgradeConverter() {
            ((IDisposable) this).Dispose();
        }

        /// <summary>
        /// Adds the offset to the stored version and compares with 194: 193 gives true, 194 gives
        /// false, and 195 throws a MustUpdateProgramException carrying the folder path and the
        /// offset.
        /// </summary>
        private bool checkNeedUpgradeDatabase(int versionOffset) {
            int version = currentDatabaseVersion + versionOffset;
            bool tooNew = version > LatestDatabaseVersion;
            if (tooNew) {
                MustUpdateProgramException tooNewException = new MustUpdateProgramException(string.Format(WebProjectImportResources.WebDatabaseTooNewByDatabaseVersion, version, LatestDatabaseVersion));
                tooNewException.Data["File path"] = _webProject.SettingsGeneral.BaseFolder.FullName;
                tooNewException.Data["Version offset"] = versionOffset;
                MessageExceptionBoxHelper.MarkAsMessageBoxPossible(tooNewException, System.Windows.Forms.MessageBoxIcon.Exclamation, System.Windows.Forms.MessageBoxButtons.OK);
                throw tooNewException;
            }
            return version < LatestDatabaseVersion;
        }

        /// <summary>
        /// Compares the stored program version with the running build. A stored version above the
        /// build throws, and one below it asks for an upgrade.
        /// </summary>
        private bool checkNeedUpgradeDatabaseDueToProgram() {
            Version current = currentProgramVersion;
            Version latest = latestProgramVersion;
            bool tooNew = current > latest;
            if (tooNew) {
                throw new Exception(string.Format(WebProjectImportResources.WebDatabaseTooNewByProgramVersion, current, latest));
            }
            return current < latest;
        }

        /// <summary>
        /// Runs only for the first live instance. Each outer pass resets the error count, runs the
        /// before hooks if needed, performs steps one at a time until version 194, and runs the
        /// after hooks if needed. It stops after a pass without handled errors, or after four
        /// passes. The program version is stored at the end.
        /// </summary>
        public void UpgradeDatabase() {
            if (_instanceCount <= 1) {
                for (int loop = 0; loop < MaxLoopRetryCount; loop++) {
                    _totalErrorCount = 0;

                    // On later passes this may still be true through the program version check,
                    // since the program version is stored only after the loop.
                    bool needUpgrade = NeedUpgradeDatabase;
                    if (_force || needUpgrade) {
                        performOneTimeUpdateBefore();
                        _anythingDone = true;
                    }

                    int versionOffset = 0;
                    int errorCountBefore = _totalErrorCount;
                    // versionOffset is reset to 0 and never raised, so each round upgrades from
                    // the stored version. A failing step is retried until it succeeds or its error
                    // limits are exceeded.
                    while (checkNeedUpgradeDatabase(versionOffset)) {
                        // Cancellation is checked between steps. A cancel leaves the project at
                        // the last stored version.
                        CancelHelper.CheckThrowCancel(_progress, null);
                        errorCountBefore = _totalErrorCount;
                        try {
                            int reachedVersion = doUpgradeDatabase(currentDatabaseVersion + versionOffset, LatestDatabaseVersion);
                            // The step counts as done only if no error was handled during it.
                            // Otherwise the stored version stays and the same step is tried again.
                            if (_totalErrorCount <= errorCountBefore) {
                                versionOffset = 0;
                                // A result of 0 means no step ran, so the stored version is left
                                // alone.
                                if (reachedVersion != 0 && reachedVersion > currentDatabaseVersion) {
                                    currentDatabaseVersion = reachedVersion;
                                }
                            }
                        }
                        catch (System.Reflection.TargetInvocationException ex) {
                            // Reflection wraps exceptions from the invoked step. Only a wrapped
                            // DbException is counted. Any other wrapped exception is rethrown at
                            // once, still inside its wrapper.
                            if (ex.InnerException is DbException) {
                                if (handleLocalDBException(ex.InnerException as DbException)) {
                                    throw;
                                }
                            }
                            else {
                                throw;
                            }
                        }
                        catch (DbException ex) {
                            // DbExceptions raised outside the invoked step, such as during the
                            // version checks, are counted the same way.
                            if (handleLocalDBException(ex)) {
                                throw;
                            }
                        }
                    }

                    // The after hooks also run when some step earlier in this converter's life
                    // returned null or true.
                    if (_force || needUpgrade || _wantPerformOneTimeUpdateAfter) {
                        performOneTimeUpdateAfter();
                        _anythingDone = true;
                    }

                    // Errors were handled in this pass, so another pass runs, up to
                    // MaxLoopRetryCount.
                    if (_totalErrorCount <= 0) {
                        break;
                    }
                }

                // Stored after all passes, including when the last pass still had errors.
                currentProgramVersion = latestProgramVersion;
            }
        }

        /// <summary>
        /// Returns true when the caller should rethrow. Over four failures for the current starting
        /// version rethrows without touching the pass counter. Otherwise the global pass limit
        /// decides, and if that limit is not reached either, the error is logged and ignored.
        /// Example: the third failure at version 180 with a pass count of 5 raises the count to 6
        /// and is ignored.
        /// </summary>
        private bool handleLocalDBException(Exception dbx) {
            LogCentral.Current.LogError("Caught DbException while upgrading web project.", dbx);

            int errorCount;
            _errorCounts.TryGetValue(currentDatabaseVersion, out errorCount);
            errorCount++;
            _errorCounts[currentDatabaseVersion] = errorCount;

            if (errorCount > MaxErrorCountPerVersion) {
                LogCentral.Current.LogError(string.Format("Too ({0} of {1} allowed) often caught DbException for upgrading version {2} to {3}. Letting exception pass through now.", errorCount, MaxErrorCountPerVersion, currentDatabaseVersion, currentDatabaseVersion + 1), dbx);
                return true;
            }

            if (handleGlobalDBException(dbx)) {
                return true;
            }

            LogCentral.Current.LogError(string.Format("Ignoring  DbException ({0} of {1} allowed times) for upgrading version {2} to {3}. ", errorCount, MaxErrorCountPerVersion, currentDatabaseVersion, currentDatabaseVersion + 1), dbx);
            return false;
        }

        /// <summary>
        /// Raises the pass error count and returns true once it exceeds 20. The one-time hooks and
        /// handleLocalDBException both use it.
        /// </summary>
        private bool handleGlobalDBException(Exception dbx) {
            LogCentral.Current.LogError("Caught DbException while upgrading web project.", dbx);

            _totalErrorCount++;
            if (_totalErrorCount > MaxTotalErrorCount) {
                LogCentral.Current.LogError(string.Format("Maximum total error count reached ({0} of {1} allowed) often caught while upgrading version {2} to {3}. Letting exception pass through now.", _totalErrorCount, MaxTotalErrorCount, currentDatabaseVersion, currentDatabaseVersion + 1), dbx);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs the four before hooks in release order. A DbException stops the remaining hooks,
        /// and it is rethrown only when the pass error limit is exceeded.
        /// </summary>
        private void performOneTimeUpdateBefore() {
            try {
                performOneTimeUpdateBeforeV09();
                performOneTimeUpdateBeforeV10();
                performOneTimeUpdateBeforeV11();
                performOneTimeUpdateBeforeV12();
            }
            catch (DbException ex) {
                if (handleGlobalDBException(ex)) {
                    throw;
                }
            }
        }

        /// <summary>
        /// Runs the four after hooks in release order, with the same DbException handling as the
        /// before hooks.
        /// </summary>
        private void performOneTimeUpdateAfter() {
            try {
                performOneTimeUpdateAfterV09();
                performOneTimeUpdateAfterV10();
                performOneTimeUpdateAfterV11();
                performOneTimeUpdateAfterV12();
            }
            catch (DbException ex) {
                if (handleGlobalDBException(ex)) {
                    throw;
                }
            }
        }

        /// <summary>
        /// Walks the version numbers from 48 to 194 and invokes only the first one above
        /// currentVersion, so each call performs exactly one step. With currentVersion 170, only
        /// performUpdateToVersion171 runs and 171 is returned. It returns 0 when no version
        /// qualifies.
        /// </summary>
        private int doUpgradeDatabase(int currentVersion, int latestVersion) {
            LogCentral.Current.LogInfo(string.Format("About to upgrade database/web project '{0}'. Current version is {1}, latest version is {2}...", _webProject.SettingsGeneral.BaseFolder.FullName, currentVersion, latestVersion));

            bool upgradedOne = false;
            int reachedVersion = 0;
            for (int version = minimumAllowedDatabaseVersion + 1; version <= LatestDatabaseVersion; version++) {
                if (! upgradedOne && currentVersion < version) {
                    // All versions here have at least two digits, so the format gives plain names
                    // such as performUpdateToVersion171.
                    string methodName = string.Format("performUpdateToVersion{0:00}", version);

                    // Cached data is invalidated before each step, so the step does not see cached
                    // results from before the previous step's changes.
                    _webProject.DataQuerier.CacheManager.InvalidateData();
                    _anythingDone = true;
                    ReallyAnythingDone = true;

                    // Looks up a public or non-public instance method by that name and calls it
                    // with no arguments. A missing method makes the call throw, and an exception
                    // thrown inside the step arrives wrapped in TargetInvocationException.
                    object result = GetType().InvokeMember(methodName,
                                                           System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.InvokeMethod,
                                                           null, this, new object[0]);

                    _anythingDone = true;
                    ReallyAnythingDone = true;
                    upgradedOne = true;
                    reachedVersion = version;

                    // Void steps yield null and therefore always ask for the after hooks.
                    // Object-returning steps ask for them only when their result converts to true.
                    if (result == null) {
                        _wantPerformOneTimeUpdateAfter = true;
                    }
                    else if (ConvertHelper.ToBoolean(result)) {
                        _wantPerformOneTimeUpdateAfter = true;
                    }
                }
            }

            LogCentral.Current.LogInfo(string.Format("Finished upgrading database/web project '{0}' to version {1}.", _webProject.SettingsGeneral.BaseFolder.FullName, reachedVersion));
            return reachedVersion;
        }
    }
}
