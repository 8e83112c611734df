/*
 * Brings a template project's stored database version up to the latest one by running one
 * reflection-invoked step method per version, then stores the project. UpgradeDatabase makes up to
 * four passes; in each, checkNeedUpgradeDatabase decides whether to go on, doUpgradeDatabase runs
 * the next step above the stored version plus an offset, and DbExceptions are counted per version
 * and in total, either advancing the offset past the failing step or being rethrown past a limit.
 * A static instance count, raised on construction and lowered on dispose or finalization, makes
 * UpgradeDatabase skip upgrading while another converter is alive.
 */
using System;
using System.Data.Common;
using System.Reflection;
using System.Xml;
using System.IO;
using System.Text;
using Ralvenor.EnterpriseLibrary.Common;
using Ralvenor.EnterpriseLibrary.Common.IO;
using Ralvenor.EnterpriseLibrary.Logging;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Template.Core.Entities;
using NorvoFen.RuntimeBase.Sys;
using System.Collections.Generic;
using System.Windows.Forms;
using NorvoFen.RuntimeBusinessLogic.Upgrading.Web.Core;
using NorvoFen.RuntimeBusinessLogic.Webbing.Presets;
using NorvoFen.RuntimeBusinessLogic.Webbing.TemplateManagers;
using ZetaLongPaths;
using ZetaHtmlSpider.Dom;
using System.Text.RegularExpressions;
using ZetaHtmlSpider;
using System.Globalization;


namespace NorvoFen.RuntimeBusinessLogic.Template.Upgrading
{
	public class TemplateProjectUpgradeConverter : IDisposable
	{
		/// <summary>
		/// Number of passes UpgradeDatabase makes at most; a further pass starts only when the
		/// previous one caught errors.
		/// </summary>
		const int MaxLoopRetryCount			= 4;
		/// <summary>
		/// A fifth DbException at the same stored version is rethrown, since the check is count
		/// &gt; 4.
		/// </summary>
		const int MaxErrorCountPerVersion   = 4;
		/// <summary>
		/// The 21st swallowed DbException in a pass is rethrown; this constant also serves as
		/// latestDatabaseVersion, so the latest version is 20.
		/// </summary>
		const int MaxTotalErrorCount        = 20;

			/// <summary>
			/// Reset to 0 at the start of every pass and raised only by handleGlobalDBException.
			/// </summary>
			int									_totalErrorCount = 0;
		/// <summary>
		/// Keyed by the stored database version, not the offset version being tried, and never
		/// reset, so counts add up across passes.
		/// </summary>
		readonly Dictionary<int, int>				_errorCounts = new Dictionary<int, int>();
		/// <summary>
		/// Shared by all converters; UpgradeDatabase upgrades only while it is at most 1.
		/// </summary>
		static int									_instanceCount = 0;
		/// <summary>
		/// Makes Dispose and the finalizer lower _instanceCount only once per instance.
		/// </summary>
		bool									_needDecInstanceCount = false;
		readonly IRuntimeBusinessLogicHost				_host;
		readonly TemplateProject						_templateProject;
		readonly bool								_force = false;
		bool									_disposed = false;

		public TemplateProjectUpgradeConverter(IRuntimeBusinessLogicHost host, TemplateProject templateProject, bool force)
		{
			_instanceCount++;
			_needDecInstanceCount = true;

			_host = host;
			_force = force;
			_templateProject = templateProject;
		}

		/// <summary>
		/// Covers converters that were never disposed, so the static count still drops.
		/// </summary>
		~TemplateProjectUpgradeConverter()
		{
			((IDisposable)this).Dispose();
		}

		/// <summary>
		/// Compares only the stored version, with no offset and no newer-version check.
		/// </summary>
		public bool NeedUpgradeDatabase
		{
			get
			{
				int current	= currentDatabaseVersion;
				int latest	= latestDatabaseVersion;
				return current < latest;
			}
		}

		/// <summary>
		/// Throws MustUpdateProgramException, marked for a warning message box, when the stored
		/// version plus offset exceeds the latest; e.g. against latest 20, a stored 21 throws, 19
		/// returns true and 20 returns false.
		/// </summary>
		private bool checkNeedUpgradeDatabase(int versionOffset)
		{
			int current	= currentDatabaseVersion + versionOffset;
			int latest	= latestDatabaseVersion;

			bool newerDatabaseVersionDetected = current > latest;

			if (newerDatabaseVersionDetected)
			{
				MustUpdateProgramException exc = new MustUpdateProgramException(
					string.Format (TemplateUpgradingResources.TemplateProjectUpgradeConverter_checkNeedUpgradeDatabase_You_are_cannot_open_a_database_with_version__0__because_it_is_newer_than_version__1___Please_upgrade_your_client_application_, current, latest));
				exc.Data ["File path"]		= ((TemplateProject)_templateProject).ProjectFolderPath.FullName;
				exc.Data ["Version offset"]	= versionOffset;
				MessageExceptionBoxHelper.MarkAsMessageBoxPossible(exc, MessageBoxIcon.Warning, MessageBoxButtons.OK);
				throw exc;
			}

			return current < latest;
		}

		public void UpgradeDatabase()
		{
			// With another converter alive the upgrade is skipped, but the project is still stored
			// below.
			if (_instanceCount <= 1)
			{
				for (int dbUpgradingLoopCount = 0; dbUpgradingLoopCount < MaxLoopRetryCount; dbUpgradingLoopCount++)
				{
					// Each pass counts errors afresh, so the break at the end of the pass depends
					// only on this pass.
					_totalErrorCount	= 0;
					bool needsUpgrading	= NeedUpgradeDatabase;

					// The minimum-version check runs only when something needs upgrading or force
					// is set.
					if (_force || needsUpgrading)
						performOneTimeUpdateBefore();

					int versioningOffset = 0;
					// Snapshot taken before the steps; once an error in this pass raises
					// _totalErrorCount above it, later successful steps take the offset branch and
					// no longer save the version.
					int originalTotalErrorCount = _totalErrorCount;

					while (checkNeedUpgradeDatabase(versioningOffset))
					{
						try
						{
							// Example: stored 17, latest 20 runs step 18 and saves 18, then 19 and
							// 20, after which 20 < 20 ends the loop.
							int newDatabaseVersion = doUpgradeDatabase(currentDatabaseVersion + versioningOffset, latestDatabaseVersion);
							if (_totalErrorCount <= originalTotalErrorCount)
							{
								// A clean step clears the offset and saves the new version; the
								// guard keeps a 0 result (no step found) or a lower version from
								// being stored.
								versioningOffset = 0;
								if (newDatabaseVersion != 0 && newDatabaseVersion > currentDatabaseVersion)
									currentDatabaseVersion	= newDatabaseVersion;
							}
							else
								versioningOffset++;
						}
						catch (TargetInvocationException tix)
						{
							// InvokeMember wraps exceptions thrown by a step method in
							// TargetInvocationException, so an inner DbException is handled like a
							// direct one; any other inner exception propagates.
							if (tix.InnerException is DbException)
							{
								// Rethrows the wrapping exception once a limit is exceeded;
								// otherwise the offset moves past the failing step so the next try
								// targets the following version.
								if (handleLocalDBException(tix.InnerException as DbException))
									throw;
								versioningOffset++;
							}
							else
								throw;
						}
						catch (DbException dbx)
						{
							if (handleLocalDBException (dbx))
								throw;
							versioningOffset++;
						}
					}

					if (_force || needsUpgrading)
						performOneTimeUpdateAfter();

					// A pass without swallowed DbExceptions ends the retries; otherwise the whole
					// pass repeats, up to MaxLoopRetryCount times.
					if (_totalErrorCount <= 0)
						break;
				}

			}
			// Saves the settings, including any updated DatabaseVersion, whether or not upgrading
			// ran.
			_templateProject.Store();
		}

		/// <summary>
		/// Returns true when the exception must propagate: the stored version has failed more than
		/// MaxErrorCountPerVersion times, or handleGlobalDBException reports the pass total
		/// exceeded. False lets the caller skip the step.
		/// </summary>
		private bool handleLocalDBException (Exception dbx)
		{
			Logger.Current.LogError ("Caught DbException while upgrading web project.", dbx);

			int count;
			// TryGetValue leaves count at 0 for a version not seen before, so its first failure
			// records 1.
			_errorCounts.TryGetValue (currentDatabaseVersion, out count);
			count++;
			_errorCounts [currentDatabaseVersion] = count;

			if (count > MaxErrorCountPerVersion)
			{
				Logger.Current.LogError (string.Format ("Too ({0} of {1} allowed) often caught DbException for upgrading version {2} to {3}. Letting exception pass through now.",
					count, MaxErrorCountPerVersion, currentDatabaseVersion, currentDatabaseVersion + 1), dbx);
				return true;
			}

			if (handleGlobalDBException (dbx))
				return true;

			Logger.Current.LogError (string.Format ("Ignoring  DbException ({0} of {1} allowed times) for upgrading version {2} to {3}. ",
				count, MaxErrorCountPerVersion, currentDatabaseVersion, currentDatabaseVersion + 1), dbx);
			return false;
		}

		/// <summary>
		/// Raises the pass-wide error count, which also makes UpgradeDatabase repeat the pass;
		/// returns true on the 21st error.
		/// </summary>
		private bool handleGlobalDBException (Exception dbx)
		{
			Logger.Current.LogError ("Caught DbException while upgrading web project.", dbx);
			_totalErrorCount++;

			if (_totalErrorCount > MaxTotalErrorCount)
			{
				Logger.Current.LogError (string.Format ("Maximum total error count reached ({0} of {1} allowed) often caught while upgrading version {2} to {3}. Letting exception pass through now.",
					_totalErrorCount, MaxTotalErrorCount, currentDatabaseVersion, currentDatabaseVersion + 1), dbx);
				return true;
			}
			return false;
		}

		#region IDisposable members

		void IDisposable.Dispose()
		{
			// Guarded by _disposed, so repeated calls, including the finalizer's, have no further
			// effect.
			if (!_disposed)
			{
				_disposed = true;
				if (_needDecInstanceCount)
				{
					_needDecInstanceCount = false;
					_instanceCount--;
				}

			}
		}

		#endregion

		static int							latestDatabaseVersion
		{
			get { return MaxTotalErrorCount; }
		}

		static int							minimumAllowedDatabaseVersion
		{
			get
			{
				return 13;
			}
		}

		/// <summary>
		/// Parsed from the settings string with 0 as fallback; the setter writes with invariant
		/// culture so the value parses the same under any culture.
		/// </summary>
		int								currentDatabaseVersion
		{
			get
			{
				int currentVersion = ConvertHelper.ToInt32(_templateProject.Settings.DatabaseVersion, 0);
				return currentVersion;
			}
			set
			{
				_templateProject.Settings.DatabaseVersion = value.ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
		}

		private void							performOneTimeUpdateBefore()
		{
			// Projects stored below version 13 cannot be upgraded here and throw, with the base
			// folder path attached when it is available.
			if (currentDatabaseVersion < minimumAllowedDatabaseVersion)
			{
				ApplicationException exc = new ApplicationException(string.Format(
					TemplateUpgradingResources.Str_TemplateProjectConverter_UpgradeThenOpenAgainInThisVersionOfNorvoFen,
					currentDatabaseVersion, minimumAllowedDatabaseVersion));
				if (_templateProject != null && _templateProject.Settings != null && _templateProject.Settings.BaseFolder != null)
					exc.Data ["Path"] = _templateProject.Settings.BaseFolder.FullName;
				throw exc;
			}
		}

		static void							performOneTimeUpdateAfter()
		{
		}

		/// <summary>
		/// Runs exactly one step: the first version in 14..20 above currentVersion, invoked by the
		/// name performUpdateToVersionNN in two-digit form (18 gives performUpdateToVersion18).
		/// Returns that version, or 0 when currentVersion is already 20 or more.
		/// </summary>
		private int							doUpgradeDatabase(int currentVersion, int latestVersion)
		{
			Logger.Current.LogInfo (string.Format ("About to upgrade template project '{0}'. Current version is {1}, latest version is {2}...",
				_templateProject.Settings.BaseFolder.FullName, currentVersion, latestVersion));
			bool methodCalled = false;
			int newVersion = 0;
			for (int version = minimumAllowedDatabaseVersion + 1; version <= latestDatabaseVersion; version++)
			{
				if (!methodCalled && currentVersion < version)
				{
					string methodName = string.Format("performUpdateToVersion{0:00}", version);
					// NonPublic is included because the step methods are private.
					GetType().InvokeMember(methodName, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.NonPublic, null, this, new object[]{});
					methodCalled = true;
					newVersion = version;
				}
			}
			Logger.Current.LogInfo (string.Format ("Finished upgrading template project '{0}' to version {1}.",
				_templateProject.Settings.BaseFolder.FullName, newVersion));
			return newVersion;
		}

		#region performUpdateToVersionXX methods

		/// <summary>
		/// Found only by name through doUpgradeDatabase, so renaming breaks the lookup; steps 14 to
		/// 17 change nothing but still advance the stored version.
		/// </summary>
		[System.Reflection.Obfuscation(Exclude=true)]
		private void						performUpdateToVersion14()
		{
		}

		[System.Reflection.Obfuscation(Exclude=true)]
		private void						performUpdateToVersion15()
		{
		}

		[System.Reflection.Obfuscation(Exclude = true)]
		private void						performUpdateToVersion16()
		{
		}

		[System.Reflection.Obfuscation(Exclude=true)]
		private void						performUpdateToVersion17()
		{
		}

		/// <summary>
		/// For non-widget projects, adds inline-editing start and end markers to Header and News
		/// article text.
		/// </summary>
		[System.Reflection.Obfuscation(Exclude=true)]
		private void						performUpdateToVersion18()
		{
			if (!_templateProject.IsWidgetsTemplateProject)
			{
				XmlDocument xmlDocument = _templateProject.TemplateXmlDocument;
				XmlNodeList headerItems = xmlDocument.SelectNodes("/template/items/item[@type='Article' and @articlestyle='Header']/text");
				if (headerItems != null)
					foreach (XmlNode oneHeaderItemNode in headerItems)
					{
						// When the text element's first child is CDATA, that section is edited so
						// the markup stays inside it.
						XmlNode relevantNode = oneHeaderItemNode.FirstChild is XmlCDataSection ? oneHeaderItemNode.FirstChild : oneHeaderItemNode;
						string nodeValue = relevantNode.InnerText;
						// Header items are changed when either the ArticleArea tag or the start
						// marker is missing.
						if (nodeValue.IndexOf("<zp:tag name=\"ArticleArea\">", StringComparison.InvariantCultureIgnoreCase) < 0
							|| nodeValue.IndexOf("#text(inline-editing-article-start)", StringComparison.InvariantCultureIgnoreCase) < 0)
						{
							int temp = nodeValue.IndexOf("<div class=\"slide\">", StringComparison.InvariantCultureIgnoreCase);
							int temp2 = nodeValue.LastIndexOf("</div>", StringComparison.InvariantCultureIgnoreCase);
							// Needs an opening slide div and a later closing div; the end marker
							// is inserted first because it lies later in the string, leaving the
							// slide index valid for the start marker.
							if (temp >= 0 && temp2 > 0 && temp2 > temp)
							{
								nodeValue = nodeValue.Insert(temp2, "#text(inline-editing-article-end)");
								nodeValue = nodeValue.Insert(temp + "<div class=\"slide\">".Length, "#text(inline-editing-article-start)");
								relevantNode.InnerText = nodeValue;
							}
						}
					}

				XmlNodeList paragraphItems = xmlDocument.SelectNodes("/template/items/item[@type='Article' and @articlestyle='News']/text");
				if (paragraphItems != null)
					foreach (XmlNode paragraphItemNode in paragraphItems)
					{
						XmlNode relevantNode = paragraphItemNode.FirstChild is XmlCDataSection ? paragraphItemNode.FirstChild : paragraphItemNode;
						string nodeValue = relevantNode.InnerText;
						int firstEditPosition = nodeValue.IndexOf("#text(inline-editing-article-start)", StringComparison.InvariantCultureIgnoreCase);
						if (nodeValue.IndexOf("<zp:tag name=\"ArticleArea\">", StringComparison.InvariantCultureIgnoreCase) < 0 && firstEditPosition < 0)
						{
							// Matches the first opening div tag containing "newsbox" whose closing
							// > is not preceded by $; the start marker goes right after that tag.
							Match match = Regex.Match(nodeValue, @"<div.*?newsbox.*?(?<!\$)>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
							int temp2 = nodeValue.LastIndexOf("</div>", StringComparison.InvariantCultureIgnoreCase);
							if (match.Success && temp2 > 0 && temp2 > match.Index)
							{
								if (firstEditPosition < match.Index || firstEditPosition > temp2) // don't insert if it already is within the DIV segment
								{
									nodeValue = nodeValue.Insert(temp2, "#text(inline-editing-article-end)");
									nodeValue = nodeValue.Insert(match.Index + match.Length, "#text(inline-editing-article-start)");
									relevantNode.InnerText = nodeValue;
								}
							}
						}
					}
			}
		}

		[System.Reflection.Obfuscation(Exclude=true)]
		private void						performUpdateToVersion19()
		{
			if (!_templateProject.IsWidgetsTemplateProject)
			{
				XmlDocument	doc = _templateProject.TemplateXmlDocument;
				XmlNodeList fontStyleTags = doc.SelectNodes ("/template/tags/tag[@type='FontStyle' and @name='ArticleArea']");
				if (fontStyleTags != null)
				{
					// The selection is copied first so nodes are removed only after its
					// enumeration has finished.
					var nodesToRemove = new List <XmlNode> ();
					foreach (XmlNode node in fontStyleTags)
						nodesToRemove.Add (node);
					foreach (XmlNode node in nodesToRemove)
					{
						XmlNode parent = node.ParentNode;
						if (parent != null)
							parent.RemoveChild (node);
					}
				}
			}
		}

		[System.Reflection.Obfuscation(Exclude=true)]
		private void						performUpdateToVersion20()
		{
			if (!_templateProject.IsWidgetsTemplateProject)
			{
				ZlpDirectoryInfo			templatesFolder = _templateProject.Settings.TemplatesFolder;

				foreach (ZlpFileInfo fileInfo in templatesFolder.GetFiles ())
				{
					Encoding	encoding;
					string		text = UnicodeString.ReadTextFile (fileInfo, out encoding);
					string		updatedText = removeNoScript (text);
					// Files are rewritten only when removing noscript changed them, using the
					// host's encoding and BOM settings rather than the encoding read.
					if (updatedText != text)
						UnicodeString.WriteTextFile (fileInfo, updatedText, _host.WrittenTextFileEncoding, _host.WriteTextFilesWithBomIfApplicable, UnicodeString.HtmlCharSetChange.Nothing);
				}
			}
		}

		private static string removeNoScript (string content)
		{
			if (string.IsNullOrEmpty (content))
				return content;

			// Lazy .*? with Singleline removes each noscript element with its content across lines
			// up to the nearest closing tag; e.g. "a<noscript x>b\nc</noscript>d" becomes "ad".
			content = Regex.Replace (content, "<noscript[^>]*>.*?</noscript>", String.Empty, RegexOptions.IgnoreCase | RegexOptions.Singleline);

			return content;
		}

		#endregion
	}
}
