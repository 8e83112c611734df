using System;
using System.Linq;
using System.Reflection;
using System.Data.Common;
using System.IO;
using System.Xml;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Globalization;

using NorvoFen.RuntimeBase.Sys;
using NorvoFen.RuntimeBusinessLogic.Upgrading.Web;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Upgrading.Template.Core;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;
using ZetaLongPaths;
using NorvoFen.RuntimeBusinessLogic.Upgrading.Template.Core.FromV10;
using NorvoFen.RuntimeBusinessLogic.Upgrading.Template.Core.FromV11;
using NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core;
using NorvoFen.RuntimeBusinessLogic.Upgrading.Template.Core.FromV09;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;



namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Template.Core
{


	/// <summary>
	/// Contains all the upgrade functions. Is used by <see cref="TemplateProject"/>.
	/// </summary>
	/// <remarks>
	/// Do not call these functions driecltly. They are called automatically by the infrastructure.
	/// </remarks>
	public sealed class TemplateProjectUpgradeConverter : IDisposable
	{
		private const int LatestDatabaseVersion = 27;

		/// <summary>
		/// The maximum number of passes through the upgrade loop.
		/// </summary>
		private const int MaxLoopRetryCount = 4;
		/// <summary>
		/// After the specified number of errors per step, the update continuation will be cancelled.
		/// </summary>
		private const int MaxErrorCountPerVersion = 4;
		/// <summary>
		/// After the specified number of errors for all version upgrade steps together, the update continuation will be cancelled.
		/// This is since maximum error could be reached if some update steps are simply not applicable.
		/// </summary>
		private const int MaxTotalErrorCount = 20;

		static int _instanceCount = 0;
		readonly bool _force;
		readonly IRuntimeBusinessLogicHost _host;
		readonly IUpgradeInfoSink _infoSink;
		readonly Ralvenor.VoyagerLibrary.Common.IO.Cancelable _progress;
		readonly TemplateProject _templateProject;
		bool _disposed = false;
		bool _needDecInstanceCount = false;
		readonly Dictionary<int, int> _errorCounts = new Dictionary<int, int>();
		private int _totalErrorCount = 0;

		#region Constructors

		/// <summary>
		/// Initializes a new upgrade converter for upgrading the specified <paramref name="templateProject"/>.
		/// </summary>
		public TemplateProjectUpgradeConverter(
			IUpgradeInfoSink infoSink,
			IRuntimeBusinessLogicHost host,
			TemplateProject templateProject,
			bool force,
			Ralvenor.VoyagerLibrary.Common.IO.Cancelable progress)
		{
			// The static count is not synchronized, so constructing converters on several threads
			// at once can miscount.
			_instanceCount++;
			_needDecInstanceCount = true;
			_infoSink = infoSink;
			_host = host;
			_force = force;
			_progress = progress;
			_templateProject = templateProject;
		}

		#endregion



		#region Public functions and properties

		/// <summary>
		/// Checks for an upgrade of the Web Database.
		/// </summary>
		public bool NeedUpgradeDatabase
		{
			get
			{
				int currentVersion = currentDatabaseVersion;

				return currentVersion < LatestDatabaseVersion;
			}
		}

		/// <summary>
		/// This property will be set to true if anything really ws done, e.g. not only database version was raised.
		/// </summary>
		public bool ReallyAnythingDone { get; private set; }

		#endregion

		#region Private properties

		private static int minimumAllowedDatabaseVersion
		{
			get
			{
				return 0;
			}
		}
		/// <summary>
		/// Gets and sets the local database version.
		/// </summary>
		private int currentDatabaseVersion
		{
			get
			{
				// A missing or unreadable version counts as 0, so every step from 1 onward runs.
				int result = Ralvenor.VoyagerLibrary.Common.ConvertHelper.ToInt32(_templateProject.Settings.DatabaseVersion, 0);
				return result;
			}
			set
			{
				_templateProject.Settings.DatabaseVersion = value.ToString(CultureInfo.InvariantCulture);
			}
		}

		#endregion


		#region IDisposable Members

		/// <summary>
		/// Implements the IDispsable interface.
		/// </summary>
		void IDisposable.Dispose()
		{
			if (!_disposed)
			{
				_disposed = true;

				// The flag makes the decrement happen once even if Dispose runs twice, first
				// explicitly and then from the finalizer.
				if (_needDecInstanceCount)
				{
					_needDecInstanceCount = false;
					_instanceCount--;
				}
			}
		}

		/// <summary>
		/// Finalizer.
		/// </summary>
		~TemplateProjectUpgradeConverter()
		{
			((IDisposable)this).Dispose();
		}

		#endregion



		#region Private functions

		/// <summary>
		/// Checks whether we need an upgrade of the Web Database.
		/// </summary>
		private bool checkNeedUpgradeDatabase(int versionOffset)
		{
			// The offset makes the loop end once the skipped steps reach the latest version, even
			// if the stored version never got there.
			int currentVersion = currentDatabaseVersion + versionOffset;

			// A stored version plus offset above LatestDatabaseVersion means the project was
			// written by a newer program, so an exception is thrown that may be shown in a message
			// box. Equality simply ends the loop.
			bool firstCheckWebDatabaseVersionOk = currentVersion <= LatestDatabaseVersion;
			if (!firstCheckWebDatabaseVersionOk)
			{
				MustUpdateProgramException ex = new MustUpdateProgramException(
					string.Format(TemplateUpgradingResources.WebDatabaseTooNewByDatabaseVersion, currentVersion, LatestDatabaseVersion));
				ex.Data[@"File path"] = _templateProject.ProjectFolderPath.FullName;
				ex.Data[@"Version offset"] = versionOffset;
				MessageExceptionBoxHelper.MarkAsMessageBoxPossible(ex, MessageBoxIcon.Exclamation, MessageBoxButtons.OK);
				throw ex;
			}

			return currentVersion < LatestDatabaseVersion;
		}

		/// <summary>
		/// Upgrades the project database to the latest version if needed.
		/// </summary>
		public void UpgradeDatabase()
		{
			// The upgrade only runs while at most one converter is alive, counting this one.
			// Otherwise the project is just stored.
			if (_instanceCount <= 1)
			{
				// At most MaxLoopRetryCount passes run; the outer loop ends early after a pass
				// with no counted errors.
				for (int twice = 0; twice < MaxLoopRetryCount; twice++)
				{
					// The total count starts again for each pass, so MaxTotalErrorCount applies
					// per pass. The per-version counts in _errorCounts carry over between passes.
					_totalErrorCount = 0;
					// Read once, so the before and after hooks agree even though the version
					// changes during the pass.
					bool needUpgrade = NeedUpgradeDatabase; //Expression moved to property to apply getter-code even in release-build
					if (_force || needUpgrade)
					{ performOneTimeUpdateBefore();  }

					int versionOffset = 0;
					int lastTotalErrorCount = _totalErrorCount;
					// versionOffset skips versions whose step raised a database error. Example:
					// stored version 20 with step 21 failing gives offset 1, so the next pass
					// tries step 22 while the stored version stays 20. A later success resets the
					// offset to 0 and moves the stored version to the step that succeeded, which
					// passes over the failed step.
					while (checkNeedUpgradeDatabase(versionOffset))
					{
						NorvoFen.CommonInterfaces.CancelHelper.CheckThrowCancel(_progress, null);

						try
						{
							int latestVerVal = doUpgradeDatabase(currentDatabaseVersion + versionOffset, LatestDatabaseVersion);

							//
							// If no error happened while upgrading try next version
							//
							if (_totalErrorCount <= lastTotalErrorCount)
							{
								versionOffset = 0;

								//
								// set next version
								//
								if (latestVerVal != 0 && latestVerVal > currentDatabaseVersion)
								{ currentDatabaseVersion = latestVerVal; }
							}
							else
							{ versionOffset++; }
						}
						catch (TargetInvocationException tex)
						{
							if (tex.InnerException is DbException)
							{
								// A true result means a per-version or total limit was passed, so
								// the exception leaves the whole upgrade.
								if (handleLocalDBException(tex.InnerException as DbException))
								{ throw; }
								versionOffset++;
							}
							else
							{ throw; }
						}
						catch (DbException dbx)
						{
							if (handleLocalDBException(dbx))
							{ throw; }
							versionOffset++;
						}
					}
					// The after hook runs whenever the before hook ran in this pass, after the
					// version loop has ended without throwing.
					if (_force || needUpgrade)
					{ performOneTimeUpdateAfter(); }

					if (_totalErrorCount <= 0)
					{ break; }
				}
			}

			// The project is stored on every path that returns normally, including when no upgrade
			// ran.
			_templateProject.Store();
		}

		/// <param name="dbx"></param>
		/// <returns>True stops upgrading finally at all versions, false continues to retrying.</returns>
		private bool handleLocalDBException(System.Exception dbx)
		{
			Ralvenor.VoyagerLibrary.Logging.LogCentral.Current.LogError("Caught DbException while upgrading web project.", dbx);

			int errorCount;
			// Errors are keyed by the stored version, not by the step that failed. With an offset,
			// errors from several steps add up under the same key.
			_errorCounts.TryGetValue(currentDatabaseVersion, out errorCount);
			errorCount++;
			_errorCounts[currentDatabaseVersion] = errorCount;

			// More than MaxErrorCountPerVersion errors are needed, so the fifth error on one
			// version stops the upgrade.
			if (errorCount > MaxErrorCountPerVersion)
			{
				Ralvenor.VoyagerLibrary.Logging.LogCentral.Current.LogError(
					string.Format("Too ({0} of {1} allowed) often caught DbException for upgrading version {2} to {3}. Letting exception pass through now.",
								errorCount, MaxErrorCountPerVersion, currentDatabaseVersion, currentDatabaseVersion + 1),
					dbx);
				return true;
			}

			// Every error that is not stopped by the per-version limit also counts toward the
			// total limit.
			if (handleGlobalDBException(dbx))
			{ return true; }

			Ralvenor.VoyagerLibrary.Logging.LogCentral.Current.LogError(
				string.Format("Ignoring  DbException ({0} of {1} allowed times) for upgrading version {2} to {3}. ",
								errorCount, MaxErrorCountPerVersion, currentDatabaseVersion, currentDatabaseVersion + 1),
				dbx);

			return false;
		}

		/// <param name="dbx"></param>
		/// <returns>True if upgrading shall be stopped, otherwise false</returns>
		private bool handleGlobalDBException(System.Exception dbx)
		{
			Ralvenor.VoyagerLibrary.Logging.LogCentral.Current.LogError("Caught DbException while upgrading web project.", dbx);

			_totalErrorCount++;
			// The 21st counted error in one pass stops the upgrade.
			if (_totalErrorCount > MaxTotalErrorCount)
			{
				Ralvenor.VoyagerLibrary.Logging.LogCentral.Current.LogError(
					string.Format("Maximum total error count reached ({0} of {1} allowed) often caught while upgrading version {2} to {3}. Letting exception pass through now.",
								_totalErrorCount, MaxTotalErrorCount, currentDatabaseVersion, currentDatabaseVersion + 1),
					dbx);
				return true;
			}
			return false;
		}

		private void performOneTimeUpdateBefore()
		{
			// minimumAllowedDatabaseVersion is 0, so only a negative stored version triggers this.
			if (currentDatabaseVersion < minimumAllowedDatabaseVersion)
			{
				ApplicationException ex = new ApplicationException(
					string.Format(TemplateUpgradingResources.OpenInPreviousVersion, currentDatabaseVersion, minimumAllowedDatabaseVersion));
				if (_templateProject != null && _templateProject.Settings != null && _templateProject.Settings.BaseFolder != null)
				{ ex.Data[@"Path"] = _templateProject.Settings.BaseFolder.FullName; }
				throw ex;
			}

			// A database error in the one-time hooks is only counted toward the total, and the
			// upgrade goes on unless the total limit is passed.
			try
			{
				// This runs before the version loop and can run again on each outer pass, so its
				// steps must give the same result when repeated.
				performOneTimeUpdateBeforeV09();

				performOneTimeUpdateBeforeV10();
				performOneTimeUpdateBeforeV11();
				performOneTimeUpdateBeforeV12();
			}
			catch (DbException dbx)
			{
				if (handleGlobalDBException(dbx))
				{ throw; }
			}
		}

		private void performOneTimeUpdateAfter()
		{
			try
			{
				performOneTimeUpdateAfterV09();

				performOneTimeUpdateAfterV10();
				performOneTimeUpdateAfterV11();
				performOneTimeUpdateAfterV12();
			}
			catch (DbException dbx)
			{
				if (handleGlobalDBException(dbx))
				{ throw; }
			}
		}

		/// <summary>
		/// Performs all upgrading of the Web Database from version <paramref name="currentVersion"/> up to version <paramref name="latestVersion"/>.
		/// </summary>
		/// <param name="currentVersion"></param>
		/// <param name="latestVersion"></param>
		/// <returns>
		/// Zero if an unknown upgrading error occured, otherwise the version number of 
		/// the database after the upgrading was performed.
		/// </returns>
		private int doUpgradeDatabase(int currentVersion, int latestVersion)
		{
			Ralvenor.VoyagerLibrary.Logging.LogCentral.Current.LogInfo(
				string.Format(@"About to upgrade template project '{0}'. Current version is {1}, latest version is {2}...",
			_templateProject.Settings.BaseFolder.FullName, currentVersion, latestVersion));
			bool isUpgraded = false;
			int latestVerVal = 0;

			// The loop still walks every number up to LatestDatabaseVersion after the step has
			// run; the remaining passes do nothing.
			for (int indUpgrade = minimumAllowedDatabaseVersion + 1;
				indUpgrade <= LatestDatabaseVersion;
				indUpgrade++)
			{
				// Only the first version above currentVersion runs per call because isUpgraded
				// latches, so one call moves at most one step. Example: currentVersion 17 runs
				// step 18 only and returns 18.
				if (!isUpgraded && (currentVersion < indUpgrade))
				{
					// try to call the corresponding private function as:
					// performUpdateToVersion1

					string w = string.Format("performUpdateToVersion{0}", indUpgrade);

					// This is set before the invoke, so it stays true even if the step then
					// throws.
					ReallyAnythingDone = true;
					// Each step is found by name through reflection, so a performUpdateToVersionNN
					// method must exist for every version from 1 up to LatestDatabaseVersion;
					// renaming or removing one fails at run time, not at compile time.
					GetType().InvokeMember(w,
						BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod,
						null, this, new Object[0]);

					isUpgraded = true;
					latestVerVal = indUpgrade;
				}
			}

			Ralvenor.VoyagerLibrary.Logging.LogCentral.Current.LogInfo(
				string.Format(@"Finished upgrading template project '{0}' to version {1}.",
				_templateProject.Settings.BaseFolder.FullName, latestVerVal));

			// Zero means no step ran, which happens when currentVersion is already at or above
			// LatestDatabaseVersion.
			return latestVerVal;
		}

		#endregion



		#region Versions 18 to 27

		/// <summary>
		/// Does the actual upgrading of the template project to version 18.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion18()
		{
			// This step re-runs step 17 first, so the script and meta rewrites are applied again
			// here.
			performUpdateToVersion17();

			if (!_templateProject.IsWidgetsTemplateProject)
			{
				XmlDocument templateDocument = _templateProject.TemplateXmlDocument;

				//
				// Header articles: add inline editing markers inside the slide div.
				//
				XmlNodeList textNodes = templateDocument.SelectNodes("/template/items/item[@type='Article' and @articlestyle='Header']/text");
				if (textNodes != null)
				{
					foreach (XmlNode textNode in textNodes)
					{
						XmlNode contentNode = textNode.FirstChild is XmlCDataSection ? textNode.FirstChild : textNode;
						string content = contentNode.InnerText;

						// A node is skipped only when it already has both the ArticleArea tag and
						// the start marker. A node with just one of them is still edited, which
						// can add a second set of markers.
						if (content.IndexOf(@"<zp:tag name=""ArticleArea"">", StringComparison.InvariantCultureIgnoreCase) < 0 ||
							content.IndexOf(@"#text(inline-editing-article-start)", StringComparison.InvariantCultureIgnoreCase) < 0)
						{
							int startPos = content.IndexOf(@"<div class=""slide"">", StringComparison.InvariantCultureIgnoreCase);
							int endPos = content.LastIndexOf(@"</div>", StringComparison.InvariantCultureIgnoreCase);

							// A slide div at the very start of the content counts as found.
							if (startPos >= 0 && endPos > 0 && endPos > startPos)
							{
								// The end marker goes in first because it lies after the start, so
								// inserting it does not move startPos.
								content = content.Insert(endPos, @"#text(inline-editing-article-end)");
								content = content.Insert(startPos + @"<div class=""slide"">".Length, @"#text(inline-editing-article-start)");
								contentNode.InnerText = content;
							}
						}
					}
				}

				//
				// News articles: add inline editing markers inside the news box div.
				//
				textNodes = templateDocument.SelectNodes("/template/items/item[@type='Article' and @articlestyle='News']/text");
				if (textNodes != null)
				{
					foreach (XmlNode textNode in textNodes)
					{
						XmlNode contentNode = textNode.FirstChild is XmlCDataSection ? textNode.FirstChild : textNode;
						string content = contentNode.InnerText;
						int markerPos = content.IndexOf(@"#text(inline-editing-article-start)", StringComparison.InvariantCultureIgnoreCase);

						if (content.IndexOf(@"<zp:tag name=""ArticleArea"">", StringComparison.InvariantCultureIgnoreCase) < 0 && markerPos < 0)
						{
							// The lazy match ends at the first '>' that has no '$' just before it,
							// so a '$>' inside the tag does not end the match early.
							Match startMatch = Regex.Match(content, @"<div.*?newsbox.*?(?<!\$)>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
							int endPos = content.LastIndexOf(@"</div>", StringComparison.InvariantCultureIgnoreCase);

							if (startMatch.Success && endPos > 0 && endPos > startMatch.Index)
							{
								// markerPos is always -1 at this point because of the outer check,
								// so this condition always holds.
								if (markerPos < startMatch.Index || markerPos > endPos)
								{
									content = content.Insert(endPos, @"#text(inline-editing-article-end)");
									content = content.Insert(startMatch.Index + startMatch.Length, @"#text(inline-editing-article-start)");
									contentNode.InnerText = content;
								}
							}
						}
					}

					// The document is saved only when the News query returned a list, even if the
					// Header loop changed nodes.
					templateDocument.Save(_templateProject.XmlFilePath);
				}
			}
		}

		/// <summary>
		/// Does the actual upgrading of the template project to version 19.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion19()
		{
			if (!_templateProject.IsWidgetsTemplateProject)
			{
				XmlDocument templateDocument = _templateProject.TemplateXmlDocument;

				XmlNodeList tagNodes = templateDocument.SelectNodes("/template/tags/tag[@type='FontStyle' and @name='ArticleArea']");
				if (tagNodes != null)
				{
					// The matches are copied to a list before removal, so removing nodes does not
					// disturb the node list being walked.
					List<XmlNode> nodesToRemove = tagNodes.Cast<XmlNode>().ToList();
					foreach (XmlNode tagNode in nodesToRemove)
					{
						XmlNode parentNode = tagNode.ParentNode;
						if (parentNode != null)
						{ parentNode.RemoveChild(tagNode); }
					}

					templateDocument.Save(_templateProject.XmlFilePath);
				}
			}
		}

		/// <summary>
		/// Does the actual upgrading of the template project to version 20.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion20()
		{
			if (!_templateProject.IsWidgetsTemplateProject)
			{
				ZlpDirectoryInfo templatesFolder = _templateProject.Settings.TemplatesFolder;
				foreach (ZlpFileInfo fi in templatesFolder.GetFiles())
				{
					Encoding fileEncoding;
					string fileOldContent = UnicodeString.ReadTextFile(fi, out fileEncoding);
					string fileNewContent = FromV11.TemplateProjectUpgradeHelper.RemoveNoScript(fileOldContent);
					// A file is rewritten only when its content changed. Written files use the
					// host encoding and BOM setting, and the meta charset is set to UTF-8.
					if (fileNewContent != fileOldContent)
					{ UnicodeString.WriteTextFile(fi, fileNewContent, _host.WrittenTextFileEncoding, _host.WriteTextFilesWithBomIfApplicable, UnicodeString.HtmlCharSetChange.Change); }
				}
			}
		}

		/// <summary>
		/// Does the actual upgrading of the template project to version 21.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion21()
		{
			if (!_templateProject.IsWidgetsTemplateProject)
			{
				ZlpDirectoryInfo templatesFolder = _templateProject.Settings.TemplatesFolder;
				foreach (ZlpFileInfo fi in templatesFolder.GetFiles())
				{
					Encoding fileEncoding;
					string fileOldContent = UnicodeString.ReadTextFile(fi, out fileEncoding);
					string fileNewContent = FromV11.TemplateProjectUpgradeHelper.ChangeNewsArea(fileOldContent);
					if (fileNewContent != fileOldContent)
					{ UnicodeString.WriteTextFile(fi, fileNewContent, _host.WrittenTextFileEncoding, _host.WriteTextFilesWithBomIfApplicable, UnicodeString.HtmlCharSetChange.Change); }
				}
			}
		}

		/// <summary>
		/// Does the actual upgrading of the template project to version 22.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion22()
		{
			if (!_templateProject.IsWidgetsTemplateProject)
			{ new FromV11.TemplateProjectUpgradeHelper().CheckWarnNonUtf8(_infoSink, _host, _templateProject); }
		}

		/// <summary>
		/// Does the actual upgrading of the template project to version 23.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion23()
		{
			if (!_templateProject.IsWidgetsTemplateProject)
			{
				ZlpFileInfo[] templateFiles = _templateProject.TemplateFileManager.GetFilePaths("*.*");
				// A new helper is created for each call, so no helper state carries from one call
				// to the next.
				foreach (ZlpFileInfo templateFile in templateFiles)
				{ new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).CheckInsertAndModifyV10TemplateFile(templateFile); }

				new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).ReplaceScriptSyntax();
				new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).ReplaceTitleTag();
				new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).ChangeMetaContentLanguage();
				new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).ChangeMetaDescription();
				new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).ChangeMetaKeywords();
				new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).ChangeMetaRobots();
				new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).ChangeGoogleAnalytics();
				new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).ChangeFooterScript();
				new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).RenameNewsArea();
			}
		}

		/// <summary>
		/// Does the actual upgrading of the template project to version 24.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion24()
		{ performUpdateToVersion23(); }

		/// <summary>
		/// Does the actual upgrading of the template project to version 25.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion25()
		{
			if (FromV11.TemplateXmlRenamerHelper.IsLegacyTemplateXmlFile(_templateProject.ProjectFolderPath))
			{ new FromV11.TemplateXmlRenamer(_templateProject.ProjectFolderPath).Convert(null); }
		}

		/// <summary>
		/// Does the actual upgrading of the template project to version 26.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion26()
		{
			FromV11.TemplateProjectUpgradeHelper.RenameAreas(_templateProject);
			FromV11.TemplateProjectUpgradeHelper.DeleteAreaGrids(_templateProject, new string[] { @"Standard", @"News" });
			new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).RenameNewsArea();
		}

		/// <summary>
		/// Does the actual upgrading of the template project to version 27.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion27()
		{
			FromV11.TemplateProjectUpgradeHelper.ReplaceLegacyFontTagTemplates(_templateProject);
		}

		#endregion

		#region Version 27

		/// <summary>
		/// Does V10-specific upgrading function tasks which are only performed one-time although the upgrade is called 4 times or so.
		/// </summary>
		private void performOneTimeUpdateBeforeV10() { } //empty
		/// <summary>
		/// Does V10-specific upgrading function tasks which are only performed one-time although the upgrade is called 4 times or so.
		/// </summary>
		private void performOneTimeUpdateAfterV10() { } //empty

		/// <summary>
		/// Does the actual upgrading of the template project to version 16.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion16()
		{ }

		/// <summary>
		/// Does the actual upgrading of the template project to version 17.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion17()
		{
			new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).ReplaceScriptSyntax();
			new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).ReplaceTitleTag();
			new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).ChangeMetaContentLanguage();
			new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).ChangeMetaDescription();
			new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).ChangeMetaKeywords();
			new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).ChangeMetaRobots();
			new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).ChangeGoogleAnalytics();
			new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).ChangeFooterScript();
		}

		#endregion

		#region Version 26
		/// <summary>
		/// Does V09-specific upgrading function tasks which are only performed one-time although the upgrade is called 4 times or so.
		/// </summary>
		private void performOneTimeUpdateBeforeV09()
		{
			// Versions 13 and 1 below edit template.xml, so a missing file stops everything here
			// before any change is made.
			if (!ZlpIOHelper.FileExists(_templateProject.XmlFilePath)) { throw new FileNotFoundException(); }

			//
			// Since the text templates have been introduced earlier than upgrade of template: upgrade to version 13 would fail if template.xml file does not exist.
			//
			performUpdateToVersion13();
			performUpdateToVersion1();

		}
		/// <summary>
		/// Does V09-specific upgrading function tasks which are only performed one-time although the upgrade is called 4 times or so.
		/// </summary>
		private void performOneTimeUpdateAfterV09() { } //empty
		/// <summary>
		/// Does the actual upgrading of the template project to version 1.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion1()
		{
			new FromV10.TemplateProjectUpgradeHelper(_host, _templateProject).ReplaceScriptSyntax();
		}

		/// <summary>
		/// Does the actual upgrading of the template project to version 2.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion2()
		{ performUpdateToVersion1(); }
		/// <summary>
		/// Does the actual upgrading of the template project to version 3.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion3()
		{ performUpdateToVersion1(); }
		/// <summary>
		/// Does the actual upgrading of the template project to version 4.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion4()
		{ performUpdateToVersion1(); }
		/// <summary>
		/// Does the actual upgrading of the template project to version 5.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion5()
		{ performUpdateToVersion1(); }
		/// <summary>
		/// Does the actual upgrading of the template project to version 6.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion6()
		{ performUpdateToVersion1(); }
		/// <summary>
		/// Does the actual upgrading of the template project to version 7.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion7()
		{ performUpdateToVersion1(); }

		/// <summary>
		/// Does the actual upgrading of the template project to version 8.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion8() { }

		/// <summary>
		/// Does the actual upgrading of the template project to version 9.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion9()
		{
			if (_templateProject.Settings.TemplatesFolder.Exists)
			{
				ZlpFileInfo[] fis = _templateProject.Settings.TemplatesFolder.GetFiles();
				foreach (ZlpFileInfo fi in fis)
				{
					Encoding fileEncoding;
					string fileOldContent = UnicodeString.ReadTextFile(fi, out fileEncoding);
					// Pages that already mention thickbox.css are skipped, so running this step
					// again adds nothing. Pages without a closing head tag are left unchanged.
					if (fileOldContent.IndexOf("thickbox.css", StringComparison.InvariantCultureIgnoreCase) < 0)
					{
						string fileNewContent = fileOldContent.Replace(
							@"</head>",
							string.Format("{0}{1}</head>", @"<link rel=""stylesheet"" type=""text/css"" href=""#page(path_to_root)media/Scripting/ThickBox/thickbox.css"" media=""screen"">", Environment.NewLine));
						if (fileNewContent != fileOldContent)
						{ UnicodeString.WriteTextFile(fi, fileNewContent, Encoding.UTF8, true, UnicodeString.HtmlCharSetChange.Change); }
					}
				}
			}
		}
		#endregion

		#region Version 25
		/// <summary>
		/// Does V11-specific upgrading function tasks which are only performed one-time although the upgrade is called 4 times or so.
		/// </summary>
		private void performOneTimeUpdateBeforeV11() { } //empty
		/// <summary>
		/// Does V11-specific upgrading function tasks which are only performed one-time although the upgrade is called 4 times or so.
		/// </summary>
		private void performOneTimeUpdateAfterV11() { } //empty
		/// <summary>
		/// Does the actual upgrading of the template project to version 10.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion10()
		{
			//
			// Suche nach <grid name="News" type="Area"> und füge an fehlende Stelle hinzu.
			//
			int nrCountNews = 0;
			XmlNodeList gridsListElements = _templateProject.TemplateXmlDocument.SelectNodes("template/grids/grid");
			if (gridsListElements != null)
			{
				foreach (XmlNode gridElement in gridsListElements)
				{
					if (FromV09.TemplateProjectUpgradeHelper.IsTemplateWithNameAndType(gridElement, TemplateUpgradingResources.Str_TemplateProjectUpgradeConverter_PerformUpdateToVersion10_News, "Area"))
					{ nrCountNews++; }
				}
			}


			// The News area grid is added only if none with that name and the Area type exists.
			if (nrCountNews <= 0)
			{
				XmlNode gridSectionNode = _templateProject.TemplateXmlDocument.SelectSingleNode("template/grids");
				// Without a grids section there is nowhere to add the grid, so the step throws a
				// plain Exception.
				if (gridSectionNode == null)
				{ throw new Exception(TemplateUpgradingResources.NoGridsXmlNode); }

				XmlElement newGridElement = _templateProject.TemplateXmlDocument.CreateElement("grid");
				gridSectionNode.AppendChild(newGridElement);

				XmlAttribute nameAttr = _templateProject.TemplateXmlDocument.CreateAttribute("name");
				nameAttr.InnerText = TemplateUpgradingResources.Str_TemplateProjectUpgradeConverter_PerformUpdateToVersion10_News;
				newGridElement.Attributes.Append(nameAttr);

				XmlAttribute typeAttr = _templateProject.TemplateXmlDocument.CreateAttribute("type");
				typeAttr.InnerText = "Area";
				newGridElement.Attributes.Append(typeAttr);


				_templateProject.TemplateXmlDocument.Save(_templateProject.XmlFilePath);
			}
		}

		#endregion



		#region Version 23

		/// <summary>
		/// Does V12-specific upgrading function tasks which are only performed one-time although the upgrade is called 4 times or so.
		/// </summary>
		private void performOneTimeUpdateBeforeV12() { }
		/// <summary>
		/// Does V12-specific upgrading function tasks which are only performed one-time although the upgrade is called 4 times or so.
		/// </summary>
		private void performOneTimeUpdateAfterV12() { }

		/// <summary>
		/// Does the actual upgrading of the template project to version 11.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion11()
		{
			//
			// Textvorlagen Form_FileUpload hinzufügen wenn nicht vorhanden
			//
			TextTemplate f = _templateProject.TextTemplateManager.GetTextTemplate(@"Form_FileUpload");
			if (f == null)
			{ new FromV09.TemplateProjectUpgradeHelper(_templateProject).AddTextTemplate(@"Form_FileUpload", "form", @"<td valign=""top"">%LABEL</td><td valign=""top""><input type=""file"" name=""F%FIELD""></td>"); }


			//
			// bei allen Textvorlagen vom Typ 'Formular', in denen 'multipart/form-data' nichtvorkommt und '<form' vorkommt: auf jeden Fall '<form' üersetzen durch '<form enctype="multipart/form-data"'.
			//
			IEnumerable<TextTemplate> list = _templateProject.TextTemplateManager.GetAll();
			if (list != null)
			{
				foreach (TextTemplate t in list)
				{
					if (t.Type == TextTemplate.TextTemplateType.Form)
					{
						// The check is case-sensitive; every "<form" in the value gets the enctype
						// attribute.
						if (t.Value.Contains(@"<form") && !t.Value.Contains(@"multipart/form-data"))
						{ new FromV09.TemplateProjectUpgradeHelper(_templateProject).ChangeTextTemplate(t, t.Value.Replace(@"<form", @"<form enctype=""multipart/form-data""")); }
					}
				}
			}
		}

		#endregion

		#region Version 24

		/// <summary>
		/// Does the actual upgrading of the template project to version 12.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion12()
		{
			//
			// Textvorlagen Form_AdditionalText hinzufügen wenn nicht vorhanden
			//

			TextTemplate f = _templateProject.TextTemplateManager.GetTextTemplate(@"Form_AdditionalText");
			if (f == null)
			{ new FromV09.TemplateProjectUpgradeHelper(_templateProject).AddTextTemplate(@"Form_AdditionalText", "form", @"<input type = ""hidden"" name=""F%FIELD"" value = ""%LABEL"">"); }
		}

		#endregion

		#region Version 21

		/// <summary>
		/// Does the actual upgrading of the template project to version 13.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion13()
		{
			FromV09.TemplateProjectUpgradeHelper helper = new FromV09.TemplateProjectUpgradeHelper(_templateProject);

			helper.ChangeType("template/grids/grid", @"Formular", @"Form");
			helper.ChangeType("template/items/item", @"Formular", @"Form");
			helper.ChangeType("template/tags/tag", @"Formular", @"Form");
			helper.ChangeType("template/texts/text", @"Formular", @"Form");
		}


		#endregion

		#region Version 16

		/// <summary>
		/// Does the actual upgrading of the template project to version 14.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion14() { }

		#endregion

		#region Version 15

		/// <summary>
		/// Does the actual upgrading of the template project to version 15.
		/// </summary>
		[Obfuscation(Exclude = true)]
		private void performUpdateToVersion15()
		{
			TextTemplate f = _templateProject.TextTemplateManager.GetTextTemplate(@"Form_Text_Password");
			if (f == null) { new FromV09.TemplateProjectUpgradeHelper(_templateProject).AddTextTemplate(@"Form_Text_Password", "form", @"<input type=""password"" name=""F%FIELD"" value=""%DEFAULT"" size=""%WIDTH"">"); }
		}

		#endregion
	}
}
