/*
 * Finds, loads and hands out plug-in modules for the host. On first use it scans the host's
 * plug-in folder for DLLs. For each non-abstract IPlugInAssembly implementation it finds, it
 * creates an instance, initializes it and, if the instance is active, collects that assembly's
 * IPlugInModule implementations into shared arrays. The capability lookups filter those arrays by
 * interface and cache the result after the first call. A host flag, read once, can switch
 * everything off, and then lookups return null or empty lists. An AssemblyResolve handler,
 * registered in Initialize, resolves references from assemblies already loaded or from DLLs beside
 * this assembly or in its PlugIns subfolder.
 */
namespace NorvoFen.RuntimeBusinessLogic.PlugIns
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.IO;

    using Ralvenor.EnterpriseLibrary.Logging;

    using NorvoFen.PlugInConnector;

    using NorvoFen.RuntimeBusinessLogic.AppHost;
    using NorvoFen.RuntimeBusinessLogic.Properties;
    using Ralvenor.EnterpriseLibrary.Common.IO;

    #endregion

    public class PlugInManager
    {
        /// <summary>
        /// Lock object for the assembly-resolve handler, which the runtime can invoke from any
        /// thread that triggers a failed load.
        /// </summary>
        private readonly Object _thisLock = new Object();
        private readonly IRuntimeBusinessLogicHost _host;

        /// <summary>
        /// Stays null until checkLoadPlugIns runs with plug-ins enabled. Its non-null value alone
        /// marks loading as started, so the plug-in folder is scanned at most once per instance.
        /// </summary>
        private List<Assembly> _loadedPlugIns;

        /// <summary>
        /// Each "has ever looked up" flag pairs with the cache after it, so a lookup that found
        /// nothing (a null or an empty list) is still remembered and is not repeated.
        /// </summary>
        private Boolean _hasEverLookedUpContextMenuExtenderPlugInCache;
        private List<IContextMenuExtender> _contextMenuExtendersPlugInCache;

        private Boolean _hasEverLookedUpFormUIExtenderPlugInCache;
        private List<IFormUIExtender> _formUIExtendersPlugInCache;

        private Boolean _hasEverLookedUpRenderingPipelineExtender;
        private IRenderingPipelineExtender _renderingPipelineExtenderCache;

        /// <summary>
        /// Maps a normalized extension (no surrounding dots, lower case) to the generator found for
        /// it. Misses are never stored, so an unsupported extension is searched again on every
        /// call.
        /// </summary>
        private readonly Dictionary<string, IPdfGenerator> _pdfGeneratorPlugInMap = new Dictionary<string, IPdfGenerator>();

        private Boolean _hasEverLookedUpScriptingFunctionExtender;
        private IScriptingFunctionExtender _scriptingFunctionExtenderCache;

        /// <summary>
        /// Filled together by checkLoadPlugIns; every capability lookup reads only the module
        /// array.
        /// </summary>
        private IPlugInAssembly[] _allPlugInAssemblies;
        private IPlugInModule[] _allPlugInModules;

        /// <summary>
        /// Lazily built list of loaded assemblies, sorted by name, that FindType searches.
        /// </summary>
        private Assembly[] _allAvailableAssemblies;

        /// <summary>
        /// Cached inverse of the host's disable flag, read on first use and never refreshed.
        /// </summary>
        private bool? _arePlugInsEnabled;
        /// <summary>
        /// Set while the resolve handler runs, so a nested resolve on the same thread returns at
        /// once.
        /// </summary>
        private bool _isInsideAssemblyResolve;
        private bool? _hasAnyPdfGeneratorPlugIns;

        private Boolean _hasEverLookedUpCommandLineCommandHandlersPlugInCache;
        private List<ICommandLineCommandHandler> _commandLineCommandHandlersPlugInCache;

        /// <summary>
        /// The host must not be null, because Initialize reads its disable flag and plug-in folder
        /// immediately.
        /// </summary>
        public PlugInManager(IRuntimeBusinessLogicHost host)
        {
            _host = host;
            Initialize();
        }

        #region public void Initialize()

        /// <summary>
        /// The resolve handler is hooked before any plug-in is loaded. This lets references of
        /// plug-in DLLs be resolved while their types are enumerated and instantiated.
        /// </summary>
        public void Initialize()
        {
            // Stelle sicher, dass AssemblyResolve vorhanden ist, um insbesondere
            // die Plug-In-Assemblies zu prüfen.
            AppDomain.CurrentDomain.AssemblyResolve += currentDomainAssemblyResolve;

            // Loading is eager, so construction throws an ApplicationException when a plug-in file
            // fails to load.
            checkLoadPlugIns();
        }

        #endregion

        /// <summary>
        /// Returns the first type whose simple name or full name equals typeName, ignoring case,
        /// searching assemblies in their name-sorted order. For example, both "pdfgenerator" and
        /// "Some.Namespace.PdfGenerator" match a type named PdfGenerator in that namespace. Returns
        /// null when plug-ins are disabled or nothing matches.
        /// </summary>
        internal Type FindType(String typeName)
        {
            if (arePlugInsEnabled)
            {
                // Only assemblies whose GetTypes already succeeded while the list was built are in
                // it, so the type-load failures filtered out there are not met here.
                foreach (Assembly assembly in this.AllAvailableAssemblies)
                    foreach (Type type in assembly.GetTypes())
                        if (String.Compare(typeName, type.Name, true) == 0 ||
                            (string.Compare(typeName, type.FullName, true) == 0))
                            return type;
                return null;
            }
            return null;
        }

        /// <summary>
        /// True when at least one loaded module implements IPdfGenerator. It is computed on the
        /// first read while plug-ins are enabled and cached afterwards.
        /// </summary>
        public Boolean HasAnyPdfGeneratorPlugIns
        {
            get
            {
                if (arePlugInsEnabled)
                {
                    if (!_hasAnyPdfGeneratorPlugIns.HasValue)
                    {
                        // Set to false before scanning, so a null or empty module array caches a
                        // negative answer.
                        _hasAnyPdfGeneratorPlugIns = false;
                        IPlugInModule[] plugInModules = this.AllPlugInModules;
                        if (plugInModules != null)
                        {
                            foreach (IPlugInModule plugInModule in plugInModules)
                            {
                                if (plugInModule is IPdfGenerator)
                                {
                                    _hasAnyPdfGeneratorPlugIns = true;
                                    break;
                                }
                            }
                        }
                    }
                    return _hasAnyPdfGeneratorPlugIns.Value;
                }
                return false;
            }
        }

        public Boolean IsPdfGeneratorPlugInForExtensionPresent(String extension)
        {
            return (GetPdfGeneratorPlugInForExtension(extension) != null);
        }

        /// <summary>
        /// Gets (if one exists) the appropriate PDF generator plug-in for a certain
        /// source file extension.
        /// </summary>
        /// <param name="extension">The extension for which to get the PDF generator plug-in.</param>
        /// <returns>The PDF generator plug-in if it exists, null otherwise.</returns>
        public IPdfGenerator GetPdfGeneratorPlugInForExtension(String extension)
        {
            if (arePlugInsEnabled)
            {
                // Both sides are normalized, so ".PDF", "pdf" and "..pdf" all become the key
                // "pdf".
                extension = normalizeExtension(extension);
                IPdfGenerator result;
                if (this._pdfGeneratorPlugInMap.TryGetValue(extension, out result))
                {
                    return result;
                }
                IPlugInModule[] plugInModules = this.AllPlugInModules;
                if (plugInModules != null)
                {
                    // The first module in load order whose list contains the extension wins and is
                    // cached. Later modules that claim the same extension are never consulted for
                    // it.
                    foreach (IPlugInModule plugInModule in plugInModules)
                    {
                        if (plugInModule is IPdfGenerator)
                        {
                            IPdfGenerator pdfGenerator = plugInModule as IPdfGenerator;

                            foreach (String extensionProbe in pdfGenerator.SupportedSourceFileExtensions)
                            {
                                if (normalizeExtension(extensionProbe) == extension)
                                {
                                    _pdfGeneratorPlugInMap[extension] = pdfGenerator;
                                    return pdfGenerator;
                                }
                            }
                        }
                    }
                }
                return null;
            }
            return null;
        }

        #region public IRenderingPipelineExtender GetRenderingPipelineExtender()

        /// <summary>
        /// Returns the first module in load order that implements the interface. The answer,
        /// including null, is remembered after the first call made while plug-ins are enabled, so
        /// only one extender is ever used even if several modules implement it.
        /// </summary>
        public IRenderingPipelineExtender GetRenderingPipelineExtender()
        {
            if (arePlugInsEnabled)
            {
                if (this._hasEverLookedUpRenderingPipelineExtender)
                    return _renderingPipelineExtenderCache;
                // Set before the scan, so a null outcome is cached as well.
                this._hasEverLookedUpRenderingPipelineExtender = true;

                IPlugInModule[] plugInModules = this.AllPlugInModules;
                if (plugInModules != null)
                {
                    foreach (IPlugInModule plugInModule in plugInModules)
                    {
                        if (plugInModule is IRenderingPipelineExtender)
                        {
                            IRenderingPipelineExtender renderingPipelineExtender = plugInModule as IRenderingPipelineExtender;
                            _renderingPipelineExtenderCache = renderingPipelineExtender;
                            return renderingPipelineExtender;
                        }
                    }
                }
                _renderingPipelineExtenderCache = null;
                return null;
            }
            return null;
        }

        #endregion

        #region public IScriptingFunctionExtender GetScriptingFunctionExtender()

        /// <summary>
        /// Same first-match-and-remember pattern as GetRenderingPipelineExtender.
        /// </summary>
        public IScriptingFunctionExtender GetScriptingFunctionExtender()
        {
            if (arePlugInsEnabled)
            {
                if (this._hasEverLookedUpScriptingFunctionExtender)
                    return _scriptingFunctionExtenderCache;
                this._hasEverLookedUpScriptingFunctionExtender = true;

                IPlugInModule[] plugInModules = this.AllPlugInModules;
                if (plugInModules != null)
                {
                    foreach (IPlugInModule plugInModule in plugInModules)
                    {
                        if (plugInModule is IScriptingFunctionExtender)
                        {
                            IScriptingFunctionExtender scriptingExtender = plugInModule as IScriptingFunctionExtender;
                            _scriptingFunctionExtenderCache = scriptingExtender;
                            return scriptingExtender;
                        }
                    }
                }
                _scriptingFunctionExtenderCache = null;
                return null;
            }
            return null;
        }

        #endregion

        #region public IList<IContextMenuExtender> GetContextMenuExtenders()

        /// <summary>
        /// Collects every module that implements the interface, in load order. Later calls return
        /// the same cached list instance, so a caller that modifies it changes what later callers
        /// see. When plug-ins are disabled, a new empty list is returned on each call and nothing
        /// is cached.
        /// </summary>
        public IList<IContextMenuExtender> GetContextMenuExtenders()
        {
            if (arePlugInsEnabled)
            {
                if (_hasEverLookedUpContextMenuExtenderPlugInCache)
                    return _contextMenuExtendersPlugInCache;

                _contextMenuExtendersPlugInCache = new List<IContextMenuExtender>();
                _hasEverLookedUpContextMenuExtenderPlugInCache = true;

                IPlugInModule[] plugInModules = this.AllPlugInModules;
                if (plugInModules != null)
                {
                    foreach (IPlugInModule plugInModule in plugInModules)
                        if (plugInModule is IContextMenuExtender)
                        {
                            IContextMenuExtender contextMenuExtender = plugInModule as IContextMenuExtender;
                            _contextMenuExtendersPlugInCache.Add(contextMenuExtender);
                        }
                }
                return _contextMenuExtendersPlugInCache;
            }
            return new List<IContextMenuExtender>();
        }

        #endregion

        #region public IList<ICommandLineCommandHandler> GetCommandLineCommandHandlers()

        /// <summary>
        /// Same collect-and-cache pattern as GetContextMenuExtenders, for command-line handlers.
        /// </summary>
        public IList<ICommandLineCommandHandler> GetCommandLineCommandHandlers()
        {
            if (arePlugInsEnabled)
            {
                if (_hasEverLookedUpCommandLineCommandHandlersPlugInCache)
                    return _commandLineCommandHandlersPlugInCache;

                _commandLineCommandHandlersPlugInCache = new List<ICommandLineCommandHandler>();
                _hasEverLookedUpCommandLineCommandHandlersPlugInCache = true;

                IPlugInModule[] plugInModules = this.AllPlugInModules;
                if (plugInModules != null)
                {
                    foreach (IPlugInModule plugInModule in plugInModules)
                        if (plugInModule is ICommandLineCommandHandler)
                        {
                            ICommandLineCommandHandler commandLineCommandHandler = plugInModule as ICommandLineCommandHandler;
                            _commandLineCommandHandlersPlugInCache.Add(commandLineCommandHandler);
                        }
                }
                return _commandLineCommandHandlersPlugInCache;
            }
            return new List<ICommandLineCommandHandler>();
        }

        #endregion

        #region public IList<IFormUIExtender> GetFormUIExtenders()

        /// <summary>
        /// Same collect-and-cache pattern as GetContextMenuExtenders, for form UI extenders.
        /// </summary>
        public IList<IFormUIExtender> GetFormUIExtenders()
        {
            if (arePlugInsEnabled)
            {
                if (_hasEverLookedUpFormUIExtenderPlugInCache)
                    return _formUIExtendersPlugInCache;

                _formUIExtendersPlugInCache = new List<IFormUIExtender>();
                _hasEverLookedUpFormUIExtenderPlugInCache = true;

                IPlugInModule[] plugInModules = this.AllPlugInModules;
                if (plugInModules != null)
                {
                    foreach (IPlugInModule plugInModule in plugInModules)
                        if (plugInModule is IFormUIExtender)
                        {
                            IFormUIExtender formUIExtender = plugInModule as IFormUIExtender;
                            _formUIExtendersPlugInCache.Add(formUIExtender);
                        }
                }
                return _formUIExtendersPlugInCache;
            }
            return new List<IFormUIExtender>();
        }

        #endregion

        #region public IList<IWebProjectExtender> GetWebProjectExtenders()

        private bool _hasEverLookedUpWebProjectExtenderPlugInCache;
        private List<IWebProjectExtender> _webProjectExtenderPlugInCache;

        /// <summary>
        /// Same collect-and-cache pattern as GetContextMenuExtenders, for web project extenders.
        /// </summary>
        public IList<IWebProjectExtender> GetWebProjectExtenders()
        {
            if (arePlugInsEnabled)
            {
                if (_hasEverLookedUpWebProjectExtenderPlugInCache)
                    return _webProjectExtenderPlugInCache;

                _webProjectExtenderPlugInCache = new List<IWebProjectExtender>();
                _hasEverLookedUpWebProjectExtenderPlugInCache = true;

                IPlugInModule[] plugInModules = this.AllPlugInModules;
                if (plugInModules != null)
                {
                    foreach (IPlugInModule plugInModule in plugInModules)
                        if (plugInModule is IWebProjectExtender)
                        {
                            IWebProjectExtender webProjectExtender = plugInModule as IWebProjectExtender;
                            _webProjectExtenderPlugInCache.Add(webProjectExtender);
                        }
                }
                return _webProjectExtenderPlugInCache;
            }
            return new List<IWebProjectExtender>();
        }

        #endregion

        /// <summary>
        /// Takes a snapshot of the app domain's assemblies on the first read and keeps it, so
        /// assemblies loaded afterwards never appear. Unlike the lookups above, this does not check
        /// whether plug-ins are enabled.
        /// </summary>
        public Assembly[] AllAvailableAssemblies
        {
            get
            {
                // Plug-in DLLs must be loaded before the snapshot is taken, or they would be
                // missing from it for good.
                checkLoadPlugIns();

                if (_allAvailableAssemblies == null)
                {
                    Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();

                    List<Assembly> availableAssemblies = new List<Assembly>();
                    foreach (Assembly assembly in assemblies)
                    {
                        if (isSuitableAssemblyForPlugIns(assembly))
                        {
                            try
                            {
                                // Called only as a probe. An assembly whose types cannot all be
                                // loaded is logged and left out, rather than making FindType throw
                                // later.
                                assembly.GetTypes();
                                availableAssemblies.Add(assembly);
                            }
                            catch (ReflectionTypeLoadException tle)
                            {
                                LogCentral.Current.LogInfo(String.Format("Ignoring type load exception for assembly '{0}'. This usually occurs inside a web application for plug-ins that are only intended for the main Windows application.",
                                    assembly.GetName().Name), tle);
                            }
                        }
                    }

                    // Sorting by simple name, ignoring case, makes FindType's first match
                    // independent of the order in which assemblies were loaded.
                    availableAssemblies.Sort(delegate(Assembly a, Assembly b)
                                                        {
                                                            return String.Compare(a.GetName().Name, b.GetName().Name, true);
                                                        });

                    _allAvailableAssemblies = availableAssemblies.ToArray();
                }

                return _allAvailableAssemblies;
            }
        }

        /// <summary>
        /// Keeps an assembly only if its full display name, lower-cased, contains the substring
        /// below; null is rejected.
        /// </summary>
        private static Boolean isSuitableAssemblyForPlugIns(Assembly assembly)
        {
            if (assembly == null)
                return false;
            String name = assembly.FullName.ToLowerInvariant();
            return name.Contains("norvofen");
        }

        /// <summary>
        /// Can still return null if an earlier load threw after _loadedPlugIns was set, because
        /// loading is not retried; the lookups above check for null.
        /// </summary>
        public IPlugInAssembly[] AllPlugInAssemblies
        {
            get
            {
                if (_allPlugInAssemblies == null)
                    checkLoadPlugIns();
                return _allPlugInAssemblies;
            }
        }

        public IPlugInModule[] AllPlugInModules
        {
            get
            {
                if (_allPlugInModules == null)
                    checkLoadPlugIns();
                return _allPlugInModules;
            }
        }

        /// <summary>
        /// When plug-ins are enabled, loads each *.dll in the top level of the host's plug-in
        /// folder, once. A file that throws aborts the rest of the scan, and the two arrays then
        /// stay null. When plug-ins are disabled, the arrays are reset to empty on every call.
        /// </summary>
        private void checkLoadPlugIns()
        {
            if (arePlugInsEnabled)
            {
                if (_loadedPlugIns == null)
                {
                    List<IPlugInAssembly> plugInAssemblies = new List<IPlugInAssembly>();
                    List<IPlugInModule> plugInModules = new List<IPlugInModule>();

                    // Assigned before the scan, so a nested or later call skips loading even if
                    // this scan throws part-way.
                    _loadedPlugIns = new List<Assembly>();

                    DirectoryInfo pluginFolder = _host.ApplicationPlugInsFolder;
                    if (pluginFolder != null && pluginFolder.Exists)
                    {
                        // Look for PlugIn DLLs there, and load all of them into an assembly.
                        foreach (FileInfo pluginFile in pluginFolder.GetFiles("*.dll"))
                        {
                            Assembly pluginAssembly = tryLoadPlugInFile(pluginFile,
                                                                        plugInAssemblies, plugInModules);
                            if (pluginAssembly != null)
                            {
                                _loadedPlugIns.Add(pluginAssembly);
                            }
                        }
                    }

                    _allPlugInAssemblies = plugInAssemblies.ToArray();
                    _allPlugInModules = plugInModules.ToArray();
                }
            }
            else
            {
                _allPlugInAssemblies = new IPlugInAssembly[0];
                _allPlugInModules = new IPlugInModule[0];
            }
        }

        /// <summary>
        /// Loads one DLL by path and creates every IPlugInAssembly implementation in it. Only the
        /// active ones are recorded, together with their modules. It returns the assembly when the
        /// DLL has at least one such type, even if all of them are inactive, and null otherwise.
        /// Any exception is logged and rethrown, wrapped in an ApplicationException with a
        /// localized message naming the file.
        /// </summary>
        private Assembly tryLoadPlugInFile(FileSystemInfo filePath, ICollection<IPlugInAssembly> plugInAssemblies,
            ICollection<IPlugInModule> plugInModules)
        {
            if (arePlugInsEnabled)
            {
                try
                {
                    Assembly assembly = Assembly.LoadFile(filePath.FullName);
                    List<IPlugInAssembly> plugInAssemblyTmp = new List<IPlugInAssembly>();
                    doGetAllTypes(plugInAssemblyTmp, assembly);
                    if (plugInAssemblyTmp.Count > 0)
                    {
                        foreach (IPlugInAssembly plugInAssembly in plugInAssemblyTmp)
                        {
                            // Host is assigned before Initialize runs. It is null when the host
                            // does not implement IPlugInHost.
                            plugInAssembly.Host = _host as IPlugInHost;
                            plugInAssembly.Initialize();
                            // IsActive is read only after Initialize. An inactive assembly
                            // contributes no modules and is not added to the list.
                            if (plugInAssembly.IsActive)
                            {
                                LogCentral.Current.LogInfo(String.Format("PlugIn assembly '{0}' successfully initialized.",
                                                                         plugInAssembly.Name));
                                initializePlugInAssemblyModules(plugInAssembly, plugInModules);
                                plugInAssemblies.Add(plugInAssembly);
                            }
                            else
                            {
                                LogCentral.Current.LogInfo(String.Format("NOT loading plug-in assembly '{0}', because it is inactive.", plugInAssembly.Name));
                            }
                        }
                        return assembly;
                    }
                    return null;
                }
                catch (Exception ex)
                {
                    String msg = String.Format(Resources.SR_PlugInManager_TryLoadPlugInFile_LoadingPluginFileFrom,
                        filePath.Name, filePath.FullName);
                    LogCentral.Current.LogError(msg, ex);
                    throw new ApplicationException(msg, ex);
                }
            }
            return null;
        }

        /// <summary>
        /// Creates each IPlugInModule implementation found in the plug-in's Assembly, assigns Host
        /// and calls Initialize on every one, and adds each to the shared collection when the check
        /// below passes.
        /// </summary>
        private void initializePlugInAssemblyModules(IPlugInAssembly plugInAssembly,
            ICollection<IPlugInModule> plugInModules)
        {
            List<IPlugInModule> pluginModuleTmp = new List<IPlugInModule>();
            doGetAllTypes(pluginModuleTmp, plugInAssembly.Assembly);
            foreach (IPlugInModule plugInModule in pluginModuleTmp)
            {
                plugInModule.Host = _host as IPlugInHost;
                plugInModule.Initialize();
                if (plugInAssembly.IsActive)
                {
                    LogCentral.Current.LogInfo(String.Format("PlugIn module '{0}' successfully initialized.",
                                                             plugInModule.Name));
                    plugInModules.Add(plugInModule);
                }
                else
                {
                    LogCentral.Current.LogInfo(String.Format("NOT loading plug-in module '{0}', because it is inactive.",
                            plugInAssembly.Name));
                }
            }
        }

        #region Find by interface name

        /// <summary>
        /// Handles each type that implements T, including through an inherited interface, and is
        /// not abstract. IsAbstract also skips interfaces that extend T. It creates an instance
        /// with the public parameterless constructor and appends it unless the list already holds
        /// an object of the same concrete type. A ReflectionTypeLoadException from GetTypes is
        /// logged, and the assembly then adds nothing. Constructor exceptions propagate to the
        /// caller.
        /// </summary>
        private static void doGetAllTypes<T>(ICollection<T> list, Assembly a)
        {
            if (a != null)
            {
                try
                {
                    Type[] types = a.GetTypes();
                    foreach (Type type in types)
                    {
                        Type[] interfaces = type.GetInterfaces();
                        foreach (Type iface in interfaces)
                        {
                            if (iface == typeof(T))
                            {
                                if (!type.IsAbstract)
                                {
                                    T instance = (T)Activator.CreateInstance(type);

                                    Boolean contained = false;
                                    foreach (T t in list)
                                    {
                                        if (t.GetType() == instance.GetType())
                                        {
                                            contained = true;
                                            break;
                                        }
                                    }
                                    // The duplicate instance has already been constructed here and
                                    // is simply dropped.
                                    if (contained)
                                        break;

                                    list.Add(instance);
                                }
                                // Stops searching this type's interfaces once T is found, so each
                                // type is handled at most once.
                                break;
                            }
                        }
                    }
                }
                catch (ReflectionTypeLoadException tle)
                {
                    LogCentral.Current.LogInfo(String.Format("Ignoring type load exception for assembly '{0}'. This usually occurs inside a web application for plug-ins that are only intended for the main Windows application.",
                                    a.GetName().Name), tle);
                }
            }
        }

        #endregion

        /// <summary>
        /// Trims dots at both ends and lower-cases invariantly, so ".PDF" becomes "pdf". Whitespace
        /// is kept, so " .pdf" keeps its space. Null and empty strings come back unchanged.
        /// </summary>
        private static String normalizeExtension(String extension)
        {
            if (String.IsNullOrEmpty(extension))
                return extension;
            return extension.Trim(new[] { '.' }).ToLowerInvariant();
        }

        /// <summary>
        /// First returns an already loaded assembly whose full display name equals the request
        /// exactly, so another version or culture does not match. Otherwise it probes for a file.
        /// The lock is reentrant on the same thread, so the flag is what stops a resolve triggered
        /// by the handler's own loading from recursing; that nested call gets null.
        /// </summary>
        private Assembly currentDomainAssemblyResolve(object sender, ResolveEventArgs args)
        {
            lock (_thisLock)
            {
                if (_isInsideAssemblyResolve)
                    return null;
                _isInsideAssemblyResolve = true;
                try
                {
                    Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
                    foreach (Assembly assembly in assemblies)
                        if (assembly.GetName().FullName == args.Name)
                            return assembly;
                    return tryResolveAssembly(args.Name);
                }
                finally
                {
                    // Reset in finally, so a load that throws does not leave the handler returning
                    // null from then on.
                    _isInsideAssemblyResolve = false;
                }
            }
        }

        private Assembly tryResolveAssembly(String fullName)
        {
            String[] parts = fullName.Split(',');
            String dllFileName = parts[0].Trim() + ".dll";

            // The base directory is where this assembly's file lies, not the host's configured
            // plug-in folder.
            String path = GetType().Assembly.Location;
            FileInfo info = new FileInfo(path);
            DirectoryInfo directory = info.Directory;
            FileInfo dllPath1 = new FileInfo(PathHelper.Combine(directory.FullName, dllFileName));

            FileInfo dllPath2 = new FileInfo(PathHelper.Combine(directory.FullName, @"PlugIns", dllFileName));

            if (dllPath1.Exists)
            {
                return Assembly.LoadFrom(dllPath1.FullName);
            }
            if (dllPath2.Exists)
            {
                return Assembly.LoadFrom(dllPath2.FullName);
            }

            // Gar nicht gefunden.
            return null;
        }

        /// <summary>
        /// The host's flag is read only once, so changing it later has no effect on this instance.
        /// </summary>
        private Boolean arePlugInsEnabled
        {
            get
            {
                if (!_arePlugInsEnabled.HasValue)
                    _arePlugInsEnabled = !_host.WantDisablePlugIns;
                return _arePlugInsEnabled.Value;
            }
        }
    }
}
