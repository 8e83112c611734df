/*
 * Reads the process command line once, into a lazily created single instance, and turns it into
 * command flags, option values, name=value pairs and an optional project path that the rest of the
 * program reads through read-only properties. The constructor drops the program's own executable
 * from the argument list and hands the rest to parse, which walks the arguments in order and
 * carries a pending value switch from one argument to the next. During a web request (HttpContext
 * present) nothing is parsed, so all command flags stay false and the value strings stay null.
 * Parse errors are ApplicationExceptions thrown out of the first read of Current.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Web;
using NorvoFen.RuntimeBase.Code.AppHost;
using System.IO;
using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Common.IO;
using NorvoFen.RuntimeBase.Properties;

namespace NorvoFen.RuntimeBase.Code.App {
	public sealed class ProducerCommandLineInfo {
		#region Static

		private static readonly object _typeLock = new object();

		/// <summary>
		/// Together with the lock in Current this gives double-checked creation: the lock is taken
		/// only while no instance exists. A constructor exception leaves _current null, so the next
		/// read of Current parses again and throws again.
		/// </summary>
		private static volatile ProducerCommandLineInfo _current;
		
		public static ProducerCommandLineInfo Current {
			get {
				if (_current == null) {
#pragma warning disable 420
					lock (_typeLock) {
						if (_current == null) {
							_current = new ProducerCommandLineInfo();
						}
					}
#pragma warning restore 420
				}

				return _current;
			}
		}
		#endregion

		#region Fields and ctor

		/// <summary>
		/// Set by every command switch and by the macro, command and importad values, but not by
		/// disableplugins, username or password. create-database-views sets this flag but not
		/// _quitAfterCommands.
		/// </summary>
		private bool _isNonblockingGui;
		private bool _quitAfterCommands;
		private bool _wantBuild;
		private bool _wantRebuild;
		private bool _wantPublish;
		private bool _wantRepublish;
		private string _importUsersAndGroupFromActiveDirectoryConfigurationName;
		private bool _wantCompactDatabase;
		private bool _wantCreateDatabaseViews;
		private bool _wantDisablePlugIns;
		private string _userName;
		private string _password;
		private string _macroScript;
		private string _commandToExecute;
		
		private Zeta.EnterpriseLibrary.Common.IO.FileOrDirectoryInfo _webFileOrFolderPath = new FileOrDirectoryInfo();

		/// <summary>
		/// The order comes from the checks below, not from the command line: "-publish -build"
		/// still yields Build then Publish. Disabling plug-ins and the credential values are not
		/// commands and never appear here.
		/// </summary>
		public CommandLineCommands[] CommandsToPerform {
			get {
				List<CommandLineCommands> retVal = new List<CommandLineCommands>();

				if (WantBuild) {
					retVal.Add( CommandLineCommands.Build );
				}
				if (WantRebuild) {
					retVal.Add( CommandLineCommands.Rebuild );
				}
				if (WantPublish) {
					retVal.Add( CommandLineCommands.Publish );
				}
				if (WantRepublish) {
					retVal.Add( CommandLineCommands.Republish );
				}
				if (WantCompactDatabase) {
					retVal.Add( CommandLineCommands.CompactDatabase );
				}
				if (WantExecuteMacroScript) {
					retVal.Add( CommandLineCommands.ExecuteMacroScript );
				}
				if (WantExecuteCommand) {
					retVal.Add( CommandLineCommands.ExecuteCommand );
				}
				if (WantImportUsersAndGroupFromActiveDirectory) {
					retVal.Add( CommandLineCommands.ImportFromActiveDirectory );
				}
				if (WantCreateDatabaseViews) {
					retVal.Add( CommandLineCommands.CreateDatabaseViews );
				}

				return retVal.ToArray();
			}
		}
		/// <summary>
		/// Filled from switches that contain '='. Because parse lower-cases the whole switch first,
		/// both keys and values are lower case: "/SplashID=Abc" stores "splashid" with the value
		/// "abc". A repeated key keeps the last value.
		/// </summary>
		private readonly Dictionary<string, string> _nameValuePairs = new Dictionary<string, string>();

		/// <summary>
		/// Initializes a new instance of the ProducerCommandLineInfo class.
		/// </summary>
		private ProducerCommandLineInfo () {
			if (HttpContext.Current != null) {
				// assume we're web and don't search command line
			}
			else {
				List<string> argList = new List<string>( Environment.GetCommandLineArgs() );
				// remove direct start program because we're not interested in it's input
				if(argList.Count > 0) {
					// Only the first argument is tested. Environment.GetCommandLineArgs normally
					// puts the program path there, and removing it keeps that path from being
					// taken as the project path.
					if(isApplicationExecutable( argList[0])) {
						argList.RemoveAt(0);
					}
				}
				string[] cmdLine = argList.ToArray();
				parse( cmdLine );
			}
		}

		/// <summary>
		/// Does a case-insensitive substring match against the entry assembly's file name or its
		/// .vshost.exe form. With an entry assembly App.exe, both "C:\bin\App.exe" and
		/// "App.vshost.exe" match. Blank text returns false.
		/// </summary>
		private static bool isApplicationExecutable (string text) {
			if (string.IsNullOrEmpty(text) || text.Trim().Length <= 0) {
				return false;
			}

			string assemblyShort = Path.GetFileName( Host.EntryAssemblyLocation );
			string vshostShort = Path.ChangeExtension(assemblyShort, ".vshost.exe");

			if(text.IndexOf(assemblyShort, StringComparison.InvariantCultureIgnoreCase) >= 0 ||
				text.IndexOf(vshostShort, StringComparison.InvariantCultureIgnoreCase) >= 0) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// Example: "-username bob -build C:\proj" sets _userName to "bob", sets build and both GUI
		/// flags, and takes "C:\proj" as the path because it is last. It throws in four cases: a
		/// switch while a value is pending, an unknown switch, a plain argument that is neither a
		/// pending value nor the last argument, and a value switch at the very end.
		/// </summary>
		private void parse (ICollection<string> commandLine) {
			
			if (commandLine != null && commandLine.Count > 0) {
				bool wantNextValue = false;
				string valueTag = String.Empty;
				// Counts every argument, empty ones included, so the last-parameter test compares
				// positions in the full collection.
				int i = 0;
				foreach (string s in commandLine) {
					if (string.IsNullOrEmpty( s )) {
						++i;
						continue;
					}
					string param = s.Trim();

					bool isSwitch;
					string switchParam;

					getSwitchValue( param, out isSwitch, out switchParam );
					if (isSwitch) {
						// Lower-casing happens before the name=value check, so switch names match
						// in any case (for example -BUILD), and pair keys and values are stored
						// lower-cased.
						switchParam = switchParam.ToLowerInvariant();

						// A value switch must be followed by a plain argument. A value that itself
						// begins with -, / or an en dash is read as a switch and ends up here.
						if (wantNextValue) {
							throw new ApplicationException(
								Resources.Str_IllegalUsageOfCommandLineParameters );
						}

						string name;
						string value;
						if (isNameValuePair( switchParam, out name, out value )) {
							_nameValuePairs[name] = value;
							++i;
							continue;
						}

						switch (switchParam) {
							case "build":
								_wantBuild = true;
								_isNonblockingGui = true;
								_quitAfterCommands = true;
								break;
							case "rebuild":
								_wantRebuild = true;
								_isNonblockingGui = true;
								_quitAfterCommands = true;
								break;
							case "publish":
								_wantPublish = true;
								_isNonblockingGui = true;
								_quitAfterCommands = true;
								break;
							case "republish":
								_wantRepublish = true;
								_isNonblockingGui = true;
								_quitAfterCommands = true;
								break;
							case "create-database-views":
								_wantCreateDatabaseViews = true;
								_isNonblockingGui = true;
								break;

							case "compactdatabase":
								_wantCompactDatabase = true;
								_isNonblockingGui = true;
								_quitAfterCommands = true;
								break;
							case "disableplugins":
								_wantDisablePlugIns = true;
								break;
							// These switches take their value from the next argument, which the
							// non-switch branch stores according to valueTag.
							case "username":
							case "password":
							case "macro":
							case "command":
							case "importad":
								wantNextValue = true;
								valueTag = switchParam;
								break;
							default:
								throw new ApplicationException(
									string.Format( Resources.Str_UnknownCommandLineSwitch, switchParam ) );
						}
					}
					else {
						// not switch
						if (wantNextValue) {
							switchParam = trimQuotes(switchParam);

							switch (valueTag) {
								case "username":
									_userName = switchParam;
									break;
								case "password":
									_password = switchParam;
									break;
								case "macro":
									_macroScript = switchParam;
									_isNonblockingGui = true;
									_quitAfterCommands = true;
									break;
								case "command":
									_commandToExecute = switchParam;
									_isNonblockingGui = true;
									_quitAfterCommands = true;
									break;
								case "importad":
									_importUsersAndGroupFromActiveDirectoryConfigurationName = switchParam;
									_isNonblockingGui = true;
									_quitAfterCommands = true;
									break;
							}

							wantNextValue = false;
							valueTag = String.Empty;
						}
						else {
							// must be project path
							// but only if it is the last parameter
							if (i != commandLine.Count - 1) {
								throw new ApplicationException(Resources.Str_TheProjectMustBeTheLastParameterOfTheCommandLine);
							}

							// Only the last argument gets past the check above. Because the
							// non-switch branch never lower-cases, the path keeps its original
							// case.
							_webFileOrFolderPath = new FileOrDirectoryInfo(switchParam);
						}
					}
					++i;
				}
				// Catches a value switch given as the final argument, such as "-macro" on its own.
				if (wantNextValue) {
					throw new ApplicationException(
						Resources.Str_IncompleteUseOfCommandLineParameters );
				}
			}
		}

		/// <summary>
		/// Splits at the first '=': "a=b=c" gives the name "a" and the value "b=c", and "=x" gives
		/// an empty name. Both halves are then quote-trimmed.
		/// </summary>
		private static bool isNameValuePair(string param, out string name, out string value) {
			// "key=value"
			int equalsPos = param.IndexOf("=");
			if(equalsPos >= 0) {
				name = param.Substring(0, equalsPos);
				value = param.Substring(equalsPos + "=".Length);
				name = trimQuotes(name);
				value = trimQuotes(value);
				return true;
			}
			name = null;
			value = null;
			return false;
		}

		#endregion

		#region Static

		/// <summary>
		/// The second pass removes quotes that only become exposed after whitespace is trimmed.
		/// Example: "\" 'a' \"" loses its outer double quotes, then its spaces, then the single
		/// quotes, ending as "a".
		/// </summary>
		private static string trimQuotes (string text) {
			if (String.IsNullOrEmpty( text )) {
				return text;
			}
			text = text.Trim();
			text = text.Trim( new[] {'\"', '\''} );
			text = text.Trim();
			text = text.Trim( new[] {'\"', '\''} );
			text = text.Trim();
			return text;
		}

		/// <summary>
		/// Prefixes are tested longest first, so "--build" loses both dashes instead of leaving
		/// "-build". An en dash is accepted like a hyphen. Non-switch arguments come back unchanged
		/// apart from quote trimming.
		/// </summary>
		private static void getSwitchValue (string rawParam, out bool isSwitch, out string param) {
			if (rawParam.StartsWith( "--" )) {
				isSwitch = true;
				param = rawParam.Substring( "--".Length );
			}
			else if (rawParam.StartsWith( "-" )) {
				isSwitch = true;
				param = rawParam.Substring( "-".Length );
			}
			else if (rawParam.StartsWith( "–" )) {
				isSwitch = true;
				param = rawParam.Substring( "–".Length );
			}
			else if (rawParam.StartsWith( "/" )) {
				isSwitch = true;
				param = rawParam.Substring( "/".Length );
			}
			else {
				isSwitch = false;
				param = rawParam;
			}

			param = trimQuotes( param );
		}

		#endregion

		#region Properties

		public bool IsNonblockingGui {
			get {
				return _isNonblockingGui;
			}
		}

		public bool QuitAfterCommands {
			get {
				return _quitAfterCommands;
			}
		}

		public FileOrDirectoryInfo WebFileOrFolderPath {
			get {
				return _webFileOrFolderPath;
			}
		}

		public bool WantBuild {
			get {
				return _wantBuild;
			}
		}
		
		public bool WantRebuild {
			get {
				return _wantRebuild;
			}
		}
		
		public bool WantPublish {
			get {
				return _wantPublish;
			}
		}

		public bool WantRepublish {
			get {
				return _wantRepublish;
			}
		}

		public bool WantCreateDatabaseViews {
			get {
				return _wantCreateDatabaseViews;
			}
		}

		/// <summary>
		/// This and the macro and command checks below are derived from the stored value rather
		/// than from a flag. They become true once the switch received a non-empty value.
		/// </summary>
		public bool WantImportUsersAndGroupFromActiveDirectory {
			get {
				return !string.IsNullOrEmpty( _importUsersAndGroupFromActiveDirectoryConfigurationName );
			}
		}

		public string ImportUsersAndGroupFromActiveDirectoryConfigurationName {
			get {
				return _importUsersAndGroupFromActiveDirectoryConfigurationName;
			}
		}

		public bool WantCompactDatabase {
			get {
				return _wantCompactDatabase;
			}
		}

		public bool WantExecuteMacroScript {
			get {
				return ! string.IsNullOrEmpty( _macroScript );
			}
		}

		public bool WantExecuteCommand {
			get {
				return !string.IsNullOrEmpty( _commandToExecute );
			}
		}

		public bool WantDisablePlugIns {
			get {
				return _wantDisablePlugIns;
			}
		}

		public string UserName {
			get {
				return _userName;
			}
		}

		public string Password {
			get {
				return _password;
			}
		}

		/// <summary>
		/// Returns null when no splashid pair was given. The lookup key is lower case because parse
		/// lower-cases the whole switch.
		/// </summary>
		public string SplashID {
			get {
				string retVal;
				_nameValuePairs.TryGetValue( "splashid", out retVal );
				return retVal;
			}
		}

		public string MacroScript {
			get {
				return _macroScript;
			}
		}

		public string CommandToExecute {
			get {
				return _commandToExecute;
			}
		}

		/// <summary>
		/// Searches the keys case-insensitively. The first match wins and its value is lower-cased;
		/// the result is null when no such key exists.
		/// </summary>
		public string Language3 {
			get {
				string retVal = null;

				foreach (string name in _nameValuePairs.Keys) {
					if (string.Compare( name, "language", true ) == 0) {
						retVal = _nameValuePairs[name].ToLowerInvariant();
						break;
					}
				}

				return retVal;
			}
		}

		/// <summary>
		/// A command-line portable value can only force true. With "portable=false" the code falls
		/// back to the "portable" app setting, which can still make the result true.
		/// ConvertHelper.ToBoolean interprets both strings.
		/// </summary>
		public bool IsPortable {
			get {
				bool isForced = false;
				foreach (string name in _nameValuePairs.Keys) {
					if(string.Compare(name, "portable", true) == 0) {
						isForced = ConvertHelper.ToBoolean( _nameValuePairs[name].ToLowerInvariant() );
						break;
					}
				}

				if(isForced) {
					return true;
				}

				return ConvertHelper.ToBoolean(ConfigurationManager.AppSettings["portable"]);
			}
		}
		
		/// <summary>
		/// Returns the live dictionary, so changes made through it also change what SplashID,
		/// Language3 and IsPortable return.
		/// </summary>
		public Dictionary<string, string> NameValuePairs {
			get {
				return _nameValuePairs;
			}
		}

		#endregion
	}
}
