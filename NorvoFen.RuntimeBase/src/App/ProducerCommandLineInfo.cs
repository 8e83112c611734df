/*
 * Parses the process command line once into switches, name=value pairs, an optional URL and a
 * trailing file or folder path, and exposes the result as a lazily created process-wide instance.
 * The constructor drops the executable argument and hands the rest to parse. parse walks the items
 * left to right with a small state machine: a value-taking switch (username, password, command,
 * macro, importad) makes the next plain item its value. Action switches set the Want flags that
 * CommandsToPerform turns into an ordered list. Name=value pairs feed GetValue, TryGetValue,
 * Language2, IsPortable and the UI test flags.
 */
using System.Reflection;
using NorvoFen.RuntimeBase.Properties;
using ZetaShortPaths;
using RalroVik.Helper;
using Ralvenor.VoyagerLibrary.Logging;
using NorvoFen.RuntimeBase.Files;
using Ralvenor.VoyagerLibrary.Common;

namespace NorvoFen.RuntimeBase.App;

public sealed class ProducerCommandLineInfo
{
    private ProducerCommandLineInfo()
    {
        var commandLine = new List<string>(Environment.GetCommandLineArgs());

        // Only the first argument is checked here. parse also skips any later item that contains
        // the executable name.
        if (commandLine.Count > 0 && isApplicationExecutable(commandLine[0]))
        {
            commandLine.RemoveAt(0);
        }

        parse(commandLine.ToArray());
    }

    /// <summary>
    /// Host callback for the ${FirstDiscoverableProject} placeholder. It is read only while
    /// parsing, so it must be set before Current is first accessed.
    /// </summary>
    public static Func<string?>? GetFirstProjectFolderPath { get; set; }

    /// <summary>
    ///     <para>May be null.</para>
    ///     <para>This could be either a file info or a directory info.</para>
    /// </summary>
    public ZspFileOrDirectoryInfo WebFileOrFolderPath { get; private set; } = new();

    /// <summary>
    ///     <para>May be null, or an URL like norvofen:\\... </para>
    /// </summary>
    public string? Url { get; private set; }

    /// <summary>
    /// the language or null with two characters, like "en" or "de"
    /// </summary>
    public string? Language2
    {
        get
        {
            // A null _language2 means the language is not yet resolved. An empty string caches the
            // result that no language was found, and later calls turn that into null.
            if (_language2 == null)
            {
                // The command-line pair wins over the file. For example, -language=English yields
                // "en", because parse already lower-cased the value and make2 keeps the first two
                // characters.
                foreach (string key in _nameValuePairs.Keys)
                {
                    if (key.EqualsNoCase("language"))
                    {
                        _language2 = make2(_nameValuePairs[key]?.ToLowerInvariant());
                        return _language2;
                    }
                }

                string? assemblyPath = typeof(ProducerCommandLineInfo).Assembly.Location.GetDirectoryPathNameFromFilePath();

                if (assemblyPath != null)
                {
                    // Falls back to a ui-language.xml next to this assembly. The text of its
                    // /uiLanguage root node is cut to two characters the same way.
                    string checkFile = assemblyPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar).Combine("ui-language.xml");

                    if (File.Exists(checkFile))
                    {
                        var doc = checkFile.LoadXmlDocumentFromFile();

                        var node = doc.SelectSingleNode("/uiLanguage");

                        if (node == null)
                        {
                            _language2 = string.Empty;
                            return null;
                        }

                        _language2 = make2(node.InnerText);

                        if (string.IsNullOrEmpty(_language2))
                        {
                            _language2 = string.Empty;
                            return null;
                        }

                        return _language2;
                    }
                    else
                    {
                        _language2 = string.Empty;
                        return null;
                    }
                }
                else
                {
                    _language2 = string.Empty;
                    return null;
                }
            }
            else
            {
                // The cached value already has at most two characters, so make2 returns it
                // unchanged.
                return !string.IsNullOrEmpty(_language2) ? make2(_language2) : null;
            }
        }
    }

    /// <summary>
    /// Lazy runs the constructor only on first access. If parsing throws, Lazy keeps that exception
    /// and rethrows it on every later access.
    /// </summary>
    public static ProducerCommandLineInfo Current
    {
        get
        {
            return CurrentSingleton.Value;
        }
    }

    /// <summary>
    /// Clears the parsed URL; apart from this method, only parse sets Url.
    /// </summary>
    public void ClearUrl()
    {
        Url = null;
    }

    public IEnumerable<CommandLineCommands> CommandsToPerform
    {
        get
        {
            // The order is fixed by these checks, not by the order of the switches on the command
            // line. For example, "-publish -build" yields Build, then Publish.
            var list = new List<CommandLineCommands>();
            if (WantBuild)
                list.Add(CommandLineCommands.Build);

            if (WantRebuild)
                list.Add(CommandLineCommands.Rebuild);

            if (WantPublish)
                list.Add(CommandLineCommands.Publish);

            if (WantRepublish)
                list.Add(CommandLineCommands.Republish);

            if (WantCompactDatabase)
                list.Add(CommandLineCommands.CompactDatabase);

            if (WantExecuteCommand)
                list.Add(CommandLineCommands.ExecuteCommand);

            if (WantImportUsersAndGroupFromActiveDirectory)
                list.Add(CommandLineCommands.ImportFromActiveDirectory);

            if (WantCreateDatabaseViews)
                list.Add(CommandLineCommands.CreateDatabaseViews);

            return list.ToArray();
        }
    }

    /// <summary>
    /// true, if the command line mode wants to launch in nonblocking user interface mode
    /// (this is the case for build, rebuild or publish)
    /// </summary>
    public bool IsNonblockingGui { get; private set; }

    /// <summary>
    /// true, if the application is to be closed after all commands have been performed
    /// </summary>
    public bool QuitAfterCommands { get; private set; }

    public bool WantUiTestMode { get; private set; }

    /// <summary>
    /// Master UI test switch. It defaults to true once UI test mode is on, and it is the default
    /// for the five skip and suppress flags below.
    /// </summary>
    public bool WantUiTestSkipStartupSideEffects
    {
        get
        {
            // Each name is looked up in turn among the name=value pairs, and the first one found
            // decides. A bare -uitest-skip-startup-side-effects without "=" matches no case in
            // parse and is ignored, so these keys only take effect in name=value form.
            return WantUiTestMode &&
                   getUiTestBooleanValue(
                       true,
                       "uitest-skip-startup-side-effects",
                       "uitestskipstartupsideeffects",
                       "ui-test-skip-startup-side-effects");
        }
    }

    public bool WantUiTestSkipAutomaticBackgroundUpdates
    {
        get
        {
            // Example: "-uitest -uitest-skip-startup-side-effects=false" turns this flag off,
            // unless one of its own names is given, such as
            // "-uitest-skip-automatic-background-updates=yes".
            return WantUiTestMode &&
                   getUiTestBooleanValue(
                       WantUiTestSkipStartupSideEffects,
                       "uitest-skip-automatic-background-updates",
                       "uitestskipautomaticbackgroundupdates",
                       "ui-test-skip-automatic-background-updates");
        }
    }

    public bool WantUiTestSkipStartupNetworkChecks
    {
        get
        {
            return WantUiTestMode &&
                   getUiTestBooleanValue(
                       WantUiTestSkipStartupSideEffects,
                       "uitest-skip-startup-network-checks",
                       "uitestskipstartupnetworkchecks",
                       "ui-test-skip-startup-network-checks");
        }
    }

    public bool WantUiTestSkipFirstStartIntroduction
    {
        get
        {
            return WantUiTestMode &&
                   getUiTestBooleanValue(
                       WantUiTestSkipStartupSideEffects,
                       "uitest-skip-first-start-introduction",
                       "uitestskipfirststartintroduction",
                       "ui-test-skip-first-start-introduction");
        }
    }

    public bool WantUiTestSuppressSplashScreen
    {
        get
        {
            return WantUiTestMode &&
                   getUiTestBooleanValue(
                       WantUiTestSkipStartupSideEffects,
                       "uitest-suppress-splash-screen",
                       "uitestsuppresssplashscreen",
                       "ui-test-suppress-splash-screen");
        }
    }

    public bool WantUiTestSkipStartupSystemRegistration
    {
        get
        {
            return WantUiTestMode &&
                   getUiTestBooleanValue(
                       WantUiTestSkipStartupSideEffects,
                       "uitest-skip-startup-system-registration",
                       "uitestskipstartupsystemregistration",
                       "ui-test-skip-startup-system-registration");
        }
    }

    public bool WantUiTestNoImplicitProjectLoad
    {
        get
        {
            // Unlike the flags above, this one does not follow the side-effects switch. It stays
            // false unless set explicitly.
            return WantUiTestMode && getUiTestBooleanValue(
                       false,
                       "uitest-no-implicit-project-load",
                       "uitestnoimplicitprojectload",
                       "ui-test-no-implicit-project-load");
        }
    }

    private bool WantBuild { get; set; }

    private bool WantRebuild { get; set; }

    private bool WantPublish { get; set; }

    private bool WantRepublish { get; set; }

    public bool WantCreateDatabaseViews { get; private set; }

    public bool WantDisablePlugIns { get; private set; }

    /// <summary>
    /// The command line can only turn portable mode on (-portable=true); otherwise the "portable"
    /// app setting decides.
    /// </summary>
    public bool IsPortable =>
        ConvertHelper.ToBoolean(GetValue("portable")) || ConvertHelper.ToBoolean(System.Configuration.ConfigurationManager.AppSettings["portable"]);

    /// <summary>
    /// Derived rather than stored: an -importad switch followed by a non-empty value turns this on.
    /// </summary>
    private bool WantImportUsersAndGroupFromActiveDirectory
    {
        get
        {
            return string.IsNullOrEmpty(ImportUsersAndGroupFromActiveDirectoryConfigurationName) == false;
        }
    }

    public string? ImportUsersAndGroupFromActiveDirectoryConfigurationName { get; private set; }

    private bool WantCompactDatabase { get; set; }

    private bool WantExecuteCommand
    {
        get
        {
            return string.IsNullOrEmpty(CommandToExecute) == false;
        }
    }

    public string? UserName { get; private set; }

    public string? Password { get; private set; }

    public string? CommandToExecute { get; private set; }

    /// <summary>
    /// Used only by the constructor, on the first argument. It matches when the text contains the
    /// entry assembly's file name, or its .vshost.exe variant, anywhere in the text and in any
    /// case. For example, "C:\bin\App.exe" contains "App.exe".
    /// </summary>
    private static bool isApplicationExecutable(string? text)
    {
        if (!string.IsNullOrEmpty(text) && text.Trim().Length > 0)
        {
            string? appExeName = ZspPathHelper.GetFileNameFromFilePath(ProducerAssemblyInformation.EntryAssemblyLocation);

            // ChangeExtension replaces only the last extension, so "App.exe" becomes
            // "App.vshost.exe".
            string? appExeNameVsHost = ZspPathHelper.ChangeExtension(appExeName, ".vshost.exe");

            return appExeName != null && text.IndexOfNoCase(appExeName) >= 0 || appExeNameVsHost != null &&
               text.IndexOfNoCase(appExeNameVsHost) >= 0;
        }

        return false;
    }

    /// <summary>
    /// Walks the items in order and carries waitForParameter and waitForParameterName from one item
    /// to the next. Example: "-build -username bob C:\proj" sets WantBuild with a nonblocking GUI
    /// and quit. It then waits after -username, so "bob" becomes UserName, and the last plain item
    /// becomes WebFileOrFolderPath. Plain items that are neither awaited values nor last are
    /// ignored, as are switches that match no case.
    /// </summary>
    private void parse(ICollection<string> commandLine)
    {
        if (commandLine != null && commandLine.Count > 0)
        {
            bool waitForParameter = false;

            string waitForParameterName = string.Empty;

            // idx counts every item, including skipped ones, so the last-item test below compares
            // against the full collection size.
            int idx = -1;

            foreach (string item in commandLine)
            {
                idx++;

                if (IsApplicationExecutable(item))
                {
                    continue;
                }

                // URL items are checked before switch parsing. When several appear, the last one
                // wins.
                if (IsUrlScheme(item))
                {
                    Url = trimQuotes(item);
                    continue;
                }

                if (string.IsNullOrEmpty(item))
                {
                    continue;
                }

                // Strips one leading prefix and the surrounding quotes. The item is trimmed first,
                // so leading blanks do not hide a prefix.
                getSwitchValue(item.Trim(), out bool isSwitch, out string param);

                if (isSwitch)
                {
                    // The whole switch text is lower-cased, so the name and the value of a
                    // name=value pair are both stored in lower case. For example, "-Language=DE"
                    // stores "de" under "language".
                    param = param.ToLowerInvariant();
                }

                if (isSwitch is false && waitForParameter is false)
                {
                    // Only the final item is taken as the path; earlier stray plain items are
                    // dropped.
                    if (idx == commandLine.Count - 1 /* the last item */)
                    {
                        param = trimQuotes(param);

                        param = checkExpandPlaceholders(param);

                        // Order matters: placeholders are expanded before the existence check, so
                        // a path built from ${FirstDiscoverableProject} can still be made
                        // absolute.
                        param = checkPathGetFullPath(param);

                        WebFileOrFolderPath = new ZspFileOrDirectoryInfo(param, true);
                    }
                }
                else if (isSwitch is false && waitForParameter)
                {
                    //
                    // ok..prepared data > params
                    //

                    param = trimQuotes(param);

                    // Values here are not lower-cased, unlike switch text. A value that itself
                    // starts with -, – or / is parsed as a switch instead and triggers the
                    // exception further down.
                    switch (waitForParameterName)
                    {
                        case "username":
                            UserName = param;
                            break;

                        case "password":
                            Password = param;
                            break;

                        case "macro":
                        case "command":
                            CommandToExecute = param;
                            // These two dialog commands keep the GUI blocking and the application
                            // open. Any other command runs nonblocking and quits afterwards.
                            switch (param)
                            {
                                case "show-check-hyperlinks-dialog":
                                    IsNonblockingGui = false;
                                    QuitAfterCommands = false;
                                    break;

                                case "show-time-planning-dialog":
                                    IsNonblockingGui = false;
                                    QuitAfterCommands = false;
                                    break;

                                default:
                                    IsNonblockingGui = true;
                                    QuitAfterCommands = true;
                                    break;
                            }

                            break;

                        case "importad":
                            ImportUsersAndGroupFromActiveDirectoryConfigurationName = param;
                            IsNonblockingGui = true;
                            QuitAfterCommands = true;
                            break;

                        default:
                            throw new ZpRuntimeBaseException("Unbekannter vorbereiteter Schalter-Wert „" + waitForParameterName + "“.")
                            {
                                Data =
                                {
                                    { "Command Line Item", item },
                                    {
                                        "Current Command Line Item Index", idx
                                    },
                                    {
                                        "Total Command Line Item Count", commandLine.Count
                                    },
                                    {
                                        "Raw command line", string.Join(Environment.NewLine, commandLine)
                                    }
                                }
                            };
                    }

                    // Resetting after each consumed value lets the next switch start a new
                    // pairing.
                    waitForParameter = false;

                    waitForParameterName = string.Empty;
                }
                else if (isSwitch)
                {
                    // Two value-taking switches in a row, such as "-username -password", leave the
                    // first one without a value and fail here.
                    if (waitForParameter)
                    {
                        throw new ZpRuntimeBaseException("Ungültige Verwendung der Befehlszeilenparameter.")
                        {
                            Data =
                            {
                                { "Command Line Item", item },
                                { "Current Command Line Item Index", idx },
                                { "Total Command Line Item Count", commandLine.Count },
                                { "Raw command line", string.Join(Environment.NewLine, commandLine) }
                            }
                        };
                    }

                    // Name=value pairs bypass the switch table entirely. So "-build=true" is
                    // stored as a pair and does not set WantBuild.
                    if (isNameValuePair(param, out string? nameVal, out string? valNam))
                    {
                        if (nameVal == null)
                        {
                            continue;
                        }

                        _nameValuePairs[nameVal] = valNam;

                        if (nameVal.EqualsNoCase("uitest") || nameVal.EqualsNoCase("ui-test"))
                        {
                            // Here the value decides: "-uitest=false" turns UI test mode off,
                            // while an empty value counts as true.
                            WantUiTestMode = IsTrueSwitchValue(valNam);
                        }

                        continue;
                    }

                    // Switches that match no case fall through and are ignored.
                    switch (param)
                    {
                        case "build":
                            WantBuild = true;
                            IsNonblockingGui = true;
                            QuitAfterCommands = true;
                            break;

                        case "rebuild":
                            WantRebuild = true;
                            IsNonblockingGui = true;
                            QuitAfterCommands = true;
                            break;

                        case "publish":
                            WantPublish = true;
                            IsNonblockingGui = true;
                            QuitAfterCommands = true;
                            break;

                        case "republish":
                            WantRepublish = true;
                            IsNonblockingGui = true;
                            QuitAfterCommands = true;
                            break;

                        // Unlike the other build-style actions, this one leaves QuitAfterCommands
                        // unchanged.
                        case "create-database-views":
                            WantCreateDatabaseViews = true;
                            IsNonblockingGui = true;
                            break;

                        case "compactdatabase":
                            WantCompactDatabase = true;
                            IsNonblockingGui = true;
                            QuitAfterCommands = true;
                            break;

                        case "ui-test":
                        case "uitest":
                            WantUiTestMode = true;
                            break;

                        case "disableplugins":
                            WantDisablePlugIns = true;
                            break;

                        case "macro":
                        case "command":
                        case "username":
                        case "password":
                        case "importad":
                            waitForParameter = true;
                            waitForParameterName = param;
                            break;
                    }
                }
            }

            // A value-taking switch as the last item, such as a trailing "-command", leaves the
            // parser waiting and fails here.
            if (waitForParameter)
            {
                throw new ZpRuntimeBaseException("Ungültige oder unvollständige Befehlszeilenparameter.")
                {
                    Data =
                    {
                        { "Current Command Line Item Index", idx },
                        { "Total Command Line Item Count", commandLine.Count },
                        { "Raw command line", string.Join(Environment.NewLine, commandLine) }
                    }
                };
            }
        }
    }

    /// <summary>
    /// The placeholder is replaced with the host callback's result. It is removed when no callback
    /// is set or the callback returns null. LogCentral then expands its own file path macros.
    /// </summary>
    private string? checkExpandPlaceholders(string? text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }

        if (text.ContainsNoCase("${FirstDiscoverableProject}"))
        {
            string? firstProjectFolderPath = GetFirstProjectFolderPath?.Invoke();

            text = text.Replace("${FirstDiscoverableProject}", firstProjectFolderPath ?? string.Empty);
        }

        return LogCentral.ExpandFilePathMacros(text);
    }

    /// <summary>
    /// Only paths that already exist as a directory or a file are made absolute; others are kept as
    /// typed.
    /// </summary>
    private static string? checkPathGetFullPath(string? path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return path;
        }

        if (path.SafeDirectoryExists())
        {
            return Path.GetFullPath(path);
        }

        if (path.SafeFileExists())
        {
            return Path.GetFullPath(path);
        }

        return path;
    }

    private static string? EntryAssemblyLocation
    {
        get
        {
            return Assembly.GetEntryAssembly()?.Location;
        }
    }

    /// <summary>
    /// Quotes are trimmed before the prefix test, so a quoted URL argument is recognised too.
    /// </summary>
    private static bool IsUrlScheme(string? text)
    {
        return !string.IsNullOrWhiteSpace(text) && trimQuotes(text).StartsWithNoCase(UrlScheme.Scheme);
    }

    /// <summary>
    /// Used by parse for every item. Unlike isApplicationExecutable, it needs a known entry
    /// assembly file name. Any item containing that name is skipped, wherever it appears in the
    /// command line.
    /// </summary>
    private static bool IsApplicationExecutable(string? text)
    {
        if (!string.IsNullOrWhiteSpace(text))
        {
            string? appExeName = Path.GetFileName(EntryAssemblyLocation);

            string? appExeNameVsHost = Path.ChangeExtension(appExeName, ".vshost.exe");

            return appExeName != null && (text.IndexOfNoCase(appExeName) >= 0 || appExeNameVsHost != null &&
                                          text.IndexOfNoCase(appExeNameVsHost) >= 0);
        }

        return false;
    }

    /// <summary>
    /// Splits at the first "=" only, so "a=b=c" gives name "a" and value "b=c". Both parts are then
    /// quote-trimmed.
    /// </summary>
    private static bool isNameValuePair(string? param, out string? name, out string? value)
    {
        int idx = param.IndexOf("=", StringComparison.Ordinal);
        if (idx >= 0)
        {
            name = param.Substring(0, idx);
            value = param.Substring(idx + "=".Length);
            name = trimQuotes(name);
            value = trimQuotes(value);
            return true;
        }

        name = null;
        value = null;
        return false;
    }

    /// <summary>
    /// Each Trim of quote characters removes any run of either quote character at both ends. The
    /// second round catches quotes hidden behind whitespace: for example, the text " 'a b' "
    /// wrapped in double quotes becomes a b.
    /// </summary>
    private static string? trimQuotes(string? text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }

        text = text.Trim();
        text = text.Trim('\"', '\'');
        text = text.Trim();
        text = text.Trim('\"', '\'');
        text = text.Trim();
        return text;
    }

    private static void getSwitchValue(string? rawParam, out bool isSwitch, out string? param)
    {
        isSwitch = false;

        param = rawParam;

        // "--" is tested before "-", so "--build" loses both dashes. The en dash "–" also counts
        // as a prefix. Only the first matching prefix is removed.
        foreach (string prefix in new[] { "--", "-", "–", "/" })
        {
            if (rawParam.StartsWith(prefix))
            {
                isSwitch = true;
                param = rawParam.Substring(prefix.Length);
                break;
            }
        }

        param = trimQuotes(param);
    }

    /// <summary>
    /// Returns null, and strings of two or fewer characters, unchanged. "english" becomes "en".
    /// </summary>
    private static string? make2(string? l)
    {
        if (!string.IsNullOrEmpty(l) && l.Length > 2)
        {
            return l.Substring(0, 2);
        }

        return l;
    }

    /// <summary>
    /// A missing or blank value counts as true, so "-uitest=" enables the mode. Otherwise only
    /// true, 1, yes and on, in any case, count as true.
    /// </summary>
    private static bool IsTrueSwitchValue(string? value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return true;
        }

        return value.EqualsNoCase("true") ||
               value.EqualsNoCase("1") ||
               value.EqualsNoCase("yes") ||
               value.EqualsNoCase("on");
    }

    /// <summary>
    /// Returns defaultValue only when none of the names is present. A name that is present with an
    /// unrecognised value gives false.
    /// </summary>
    private bool getUiTestBooleanValue(bool defaultValue, params string[] names)
    {
        foreach (string name in names)
        {
            if (TryGetValue(name, out string? value))
            {
                return IsTrueSwitchValue(value);
            }
        }

        return defaultValue;
    }

    /// <summary>
    /// Keys compare case-insensitively, and a repeated name keeps its last value.
    /// </summary>
    private readonly Dictionary<string, string?> _nameValuePairs =
        new Dictionary<string, string?>(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Returns fallBack both for a null name and for an absent one.
    /// </summary>
    public string? GetValue(string? name, string? fallBack = null) => name == null ? fallBack : _nameValuePairs.GetValueOrDefault(name, fallBack);

    /// <summary>
    /// fallBack is used only for a null name. For an absent name, value is set to null and false is
    /// returned.
    /// </summary>
    public bool TryGetValue(string? name, out string? value, string? fallBack = null)
    {
        if(name == null)
        {
            value = fallBack;
            return false;
        }
        else
        {
            return _nameValuePairs.TryGetValue(name, out value);
        }
    }

    private string? _language2;

    /// <summary>
    /// Lazy in its default mode builds the instance once, even when several threads access it first
    /// at the same time.
    /// </summary>
    private static readonly Lazy<ProducerCommandLineInfo> CurrentSingleton =
        new Lazy<ProducerCommandLineInfo>(() => new ProducerCommandLineInfo());
}
