/*
 * Finds, loads and initializes plug-in assemblies and their modules, then hands out cached subsets
 * of those modules grouped by interface. Construction subscribes an AppDomain AssemblyResolve
 * handler and runs checkLoadPlugIns, which takes candidates either from the assemblies already in
 * the AppDomain or from the *.dll files in the host's plug-ins folder, depending on an app
 * setting. For each candidate it instantiates every IPlugInAssembly implementation and, for each
 * one that reports itself active, every IPlugInModule implementation in it. The module array feeds
 * the typed getters, and each getter scans it once and keeps its answer for later calls.
 * Everything is gated by arePlugInsEnabled, and a load failure is rethrown unless a
 * PluginLoadFailed subscriber cancels it.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using Zeta.EnterpriseLibrary.Common;
using Zeta.EnterpriseLibrary.Common.IO;
using Zeta.EnterpriseLibrary.Logging;
using NorvoFen.PlugInConnector;
using NorvoFen.RuntimeBusinessLogic.Code.AppHost;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Code.PlugIns
{
    public class PlugInManager
    {
        /// <summary>
        /// Held only by currentDomain_AssemblyResolve to guard its re-entrancy flag; the lazy
        /// loading and the per-interface caches below are filled without taking it.
        /// </summary>
        private readonly object _thisLock=new object();

        /// <summary>
        /// Stays null until checkLoadPlugIns runs with plug-ins enabled. Being non-null is what
        /// marks loading as done, so loading is attempted at most once per instance. It collects
        /// each assembly that yielded at least one IPlugInAssembly implementation, whether that
        /// implementation turned out active or not.
        /// </summary>
        private List<Assembly> _loadedPlugIns;

        /// <summary>
        /// The flag separates "never looked up" from "looked up and found nothing". The list is
        /// created before the scan, so an empty list is a valid cached answer and is not rescanned.
        /// </summary>
        private bool _hasEverLookedUpContextMenuExtenderPlugInCache;
        private List<IContextMenuExtender> _contextMenuExtendersPlugInCache;

        private bool _hasEverLookedUpFormUIExtenderPlugInCache;
        private List<IFormUIExtender> _formUIExtendersPlugInCache;

        /// <summary>
        /// For the single-instance extenders, null is a legitimate cached answer, so this flag, not
        /// a null test, decides whether the module array is scanned again.
        /// </summary>
        private bool _hasEverLookedUpRenderingPipelineExtender;
        private IRenderingPipelineExtender _renderingPipelineExtenderCache;

        private bool _hasEverLookedUpScriptingFunctionExtender;
        private IScriptingFunctionExtender _scriptingFunctionExtenderCache;

        /// <summary>
        /// Keyed by normalized extension, that is lower case with no leading or trailing dots. Only
        /// successful lookups are stored, so asking for an unsupported extension rescans all
        /// modules on every call.
        /// </summary>
        private readonly Dictionary<string, IPdfGenerator> _pdfGeneratorPlugInMap = new Dictionary<string, IPdfGenerator>();

        /// <summary>
        /// These two arrays are set together by checkLoadPlugIns, to empty arrays when plug-ins are
        /// disabled, and are null before that.
        /// </summary>
        private IPlugInAssembly[] _allPlugInAssemblies;
        private IPlugInModule[] _allPlugInModules;
        /// <summary>
        /// Built on the first read of AllAvailableAssemblies and kept from then on, so assemblies
        /// loaded into the AppDomain afterwards are not included.
        /// </summary>
        private Assembly[] _allAvailableAssemblies;

        /// <summary>
        /// Null means not read yet. After the first read it is fixed for the lifetime of this
        /// instance.
        /// </summary>
        private bool? _arePlugInsEnabled;

        /// <summary>
        /// True while the resolve handler is running. A resolve request raised on the same thread
        /// during that time re-enters the lock, because Monitor locks are re-entrant, sees the flag
        /// and returns null instead of recursing.
        /// </summary>
        private bool _isInsideAssemblyResolve;
        /// <summary>
        /// Null means not computed yet. Once set, it is not recomputed.
        /// </summary>
        private bool? _hasAnyPdfGeneratorPlugIns;

        private bool _hasEverLookedUpCommandLineCommandHandlersPlugInCache;
        private List<ICommandLineCommandHandler> _commandLineCommandHandlersPlugInCache;
        private bool _hasEverLookedUpWebProjectExtenderPlugInCache;
        private List<IWebProjectExtender> _webProjectExtenderPlugInCache;

        /// <summary>
        /// The handler is subscribed before Initialize so that failures during the initial load,
        /// which happens inside this constructor, already reach it. Since loading runs only once, a
        /// handler added later never sees those failures.
        /// </summary>
        public PlugInManager(EventHandler<PluginLoadFailedEventArgs> pluginLoadFailed)
        {
            if (pluginLoadFailed!=null)
            {
                PluginLoadFailed+=pluginLoadFailed;
            }
            Initialize();
        }

        public void Initialize()
        {
            // Each call subscribes the resolve handler again. The load itself runs only on the
            // first call, because checkLoadPlugIns is guarded by _loadedPlugIns.
            AppDomain.CurrentDomain.AssemblyResolve+=currentDomain_AssemblyResolve;
            checkLoadPlugIns();
        }

        /// <summary>
        /// Compares typeName case-insensitively with both the simple name and the
        /// namespace-qualified name of every type, so "widget" would match a type named Widget in
        /// any namespace. Assemblies are visited in the name order set by AllAvailableAssemblies,
        /// and the first hit wins. When plug-ins are disabled the result is null, even for types in
        /// the host's own assemblies.
        /// </summary>
        internal Type FindType(string typeName)
        {
            if (arePlugInsEnabled)
            {
                foreach (Assembly assembly in AllAvailableAssemblies)
                {
                    // Every assembly reached here already passed a successful GetTypes probe when
                    // AllAvailableAssemblies was built.
                    Type[] types = assembly.GetTypes();
                    foreach (Type type in types)
                    {
                        if (String.Compare(typeName, type.Name, true)==0
                            || String.Compare(typeName, type.FullName, true)==0)
                        {
                            return type;
                        }
                    }
                }
                return null;
            }
            return null;
        }


        /// <summary>
        ///   Returns true if any PDF generator plug-ins are loaded.
        /// </summary>
        public bool HasAnyPdfGeneratorPlugIns
        {
            get
            {
                if (arePlugInsEnabled)
                {
                    if (!_hasAnyPdfGeneratorPlugIns.HasValue)
                    {
                        // Set to false before the scan so that the nullable counts as computed
                        // even when the module array is null or empty.
                        _hasAnyPdfGeneratorPlugIns=false;
                        IPlugInModule[] plugInModules=AllPlugInModules;
                        if (plugInModules!=null)
                        {
                            foreach (IPlugInModule plugInModule in plugInModules)
                            {
                                if (plugInModule is IPdfGenerator)
                                {
                                    _hasAnyPdfGeneratorPlugIns=true;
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

        /// <summary>
        ///   Gets whether a suitable Pdf Generator plug in is available for a certain file extension.
        /// </summary>
        /// <param name="extension"> Extension whose plug in is requested, e.g. "abc" - Note: NOT ".abc" (with dot)! </param>
        /// <returns> true if a suitable IPdfGenerator plug in was found. </returns>
        public bool IsPdfGeneratorPlugInForExtensionPresent(string extension)
        {
            // Goes through the same lookup, so a positive answer also fills
            // _pdfGeneratorPlugInMap.
            return GetPdfGeneratorPlugInForExtension(extension)!=null;
        }

        /// <summary>
        ///   Gets a suitable Pdf Generator plug in for a certain file extension.
        /// </summary>
        /// <param name="extension"> Extension whose plug in is requested, e.g. "abc" - Note: NOT ".abc" (with dot)! </param>
        /// <returns> The suitable IPdfGenerator plug in or null if none was found. </returns>
        public IPdfGenerator GetPdfGeneratorPlugInForExtension(string extension)
        {
            if (arePlugInsEnabled)
            {
                // Normalizing both sides lets callers and plug-ins use any case and optional dots.
                // For example, ".PDF" and "pdf" both become "pdf". A null extension stays null,
                // and Dictionary.TryGetValue rejects a null key with ArgumentNullException.
                extension=normalizeExtension(extension);
                IPdfGenerator pdfGeneratorPlugIn;
                if (_pdfGeneratorPlugInMap.TryGetValue(extension, out pdfGeneratorPlugIn))
                {
                    return pdfGeneratorPlugIn;
                }

                IPlugInModule[] plugInModules=AllPlugInModules;
                if (plugInModules!=null)
                {
                    // Modules are visited in load order, and the first PDF generator that lists
                    // the extension wins. For example, if module A lists "doc" and module B lists
                    // ".DOC", a request for ".Doc" normalizes to "doc" and returns A.
                    foreach (IPlugInModule plugInModule in plugInModules)
                    {
                        if (plugInModule is IPdfGenerator)
                        {
                            IPdfGenerator currentPdfGeneratorPlugIn=plugInModule as IPdfGenerator;
                            foreach (string currentExtension in currentPdfGeneratorPlugIn.SupportedSourceFileExtensions)
                            {
                                if (normalizeExtension(currentExtension)==extension)
                                {
                                    // Only the winning match is cached, so later requests for this
                                    // extension skip the scan.
                                    _pdfGeneratorPlugInMap[extension]=currentPdfGeneratorPlugIn;
                                    return currentPdfGeneratorPlugIn;
                                }
                            }
                        }
                    }
                }
                return null;
            }
            return null;
        }

        /// <summary>
        ///   Gets an instance of the rendering pipeline extender plug in if available or null if not.
        /// </summary>
        /// <returns> A rendering pipeline extender or null if not found. </returns>
        public IRenderingPipelineExtender GetRenderingPipelineExtender()
        {
            if (arePlugInsEnabled)
            {
                if (_hasEverLookedUpRenderingPipelineExtender)
                {
                    return _renderingPipelineExtenderCache;
                }
                // Set before the scan, so a failed lookup is remembered as well and later calls
                // return null straight away.
                _hasEverLookedUpRenderingPipelineExtender=true;

                IPlugInModule[] plugInModules=AllPlugInModules;
                if (plugInModules!=null)
                {
                    foreach (IPlugInModule plugInModule in plugInModules)
                    {
                        // Only the first module implementing the interface is used. Any later
                        // implementations are never returned.
                        if (plugInModule is IRenderingPipelineExtender)
                        {
                            IRenderingPipelineExtender renderingPipelineExtenderPlugIn=plugInModule as IRenderingPipelineExtender;
                            _renderingPipelineExtenderCache=renderingPipelineExtenderPlugIn;
                            return renderingPipelineExtenderPlugIn;
                        }
                    }
                }
                _renderingPipelineExtenderCache=null;
                return null;
            }
            return null;
        }

        /// <summary>
        ///   Gets an instance of the scripting function extender plug in if available or null if not.
        /// </summary>
        /// <returns> A scripting function extender or null if not found. </returns>
        public IScriptingFunctionExtender GetScriptingFunctionExtender()
        {
            if (arePlugInsEnabled)
            {
                if (_hasEverLookedUpScriptingFunctionExtender)
                {
                    return _scriptingFunctionExtenderCache;
                }
                // Same single-instance caching as the rendering pipeline extender: the flag is set
                // first and the first match is kept.
                _hasEverLookedUpScriptingFunctionExtender=true;

                IPlugInModule[] plugInModules=AllPlugInModules;
                if (plugInModules!=null)
                {
                    foreach (IPlugInModule plugInModule in plugInModules)
                    {
                        if (plugInModule is IScriptingFunctionExtender)
                        {
                            IScriptingFunctionExtender scriptingFunctionExtenderPlugIn=plugInModule as IScriptingFunctionExtender;
                            _scriptingFunctionExtenderCache=scriptingFunctionExtenderPlugIn;
                            return scriptingFunctionExtenderPlugIn;
                        }
                    }
                }
                _scriptingFunctionExtenderCache=null;
                return null;
            }
            return null;
        }

        /// <summary>
        ///   Gets an instance of the context menu extender PlugIn or null if this PlugIn is not loaded.
        /// </summary>
        public IList<IContextMenuExtender> GetContextMenuExtenders()
        {
            // After the first call, every call returns the same cached list instance, so a caller
            // that changes it changes what later callers get. When plug-ins are disabled, each
            // call returns a new empty list instead.
            if (arePlugInsEnabled)
            {
                if (_hasEverLookedUpContextMenuExtenderPlugInCache)
                {
                    return _contextMenuExtendersPlugInCache;
                }
                // The empty list and the flag are set before the scan, so a lookup that finds no
                // extenders is cached and not repeated.
                _contextMenuExtendersPlugInCache=new List<IContextMenuExtender>();
                _hasEverLookedUpContextMenuExtenderPlugInCache=true;

                IPlugInModule[] plugInModules=AllPlugInModules;

                if (plugInModules!=null)
                {
                    foreach (IPlugInModule plugInModule in plugInModules)
                    {
                        if (plugInModule is IContextMenuExtender)
                        {
                            IContextMenuExtender contextMenuExtenderPlugIn=plugInModule as IContextMenuExtender;
                            _contextMenuExtendersPlugInCache.Add(contextMenuExtenderPlugIn);
                        }
                    }
                }
                return _contextMenuExtendersPlugInCache;
            }
            return new List<IContextMenuExtender>();
        }

        /// <summary>
        /// Gets an instance of the command line command handler plug-ins.
        /// </summary>
        public IList<ICommandLineCommandHandler> GetCommandLineCommandHandlers()
        {
            if (arePlugInsEnabled)
            {
                if (_hasEverLookedUpCommandLineCommandHandlersPlugInCache)
                {
                    return _commandLineCommandHandlersPlugInCache;
                }
                // Same pattern as the context menu extenders: one scan, then the same list
                // instance on every later call.
                _commandLineCommandHandlersPlugInCache=new List<ICommandLineCommandHandler>();
                _hasEverLookedUpCommandLineCommandHandlersPlugInCache=true;

                IPlugInModule[] plugInModules=AllPlugInModules;

                if (plugInModules!=null)
                {
                    foreach (IPlugInModule plugInModule in plugInModules)
                    {
                        if (plugInModule is ICommandLineCommandHandler)
                        {
                            ICommandLineCommandHandler commandLineCommandHandler=plugInModule as ICommandLineCommandHandler;
                            _commandLineCommandHandlersPlugInCache.Add(commandLineCommandHandler);
                        }
                    }
                }
                return _commandLineCommandHandlersPlugInCache;
            }
            return new List<ICommandLineCommandHandler>();
        }

        /// <summary>
        ///   Gets all instances of the form UI extender PlugIns.
        /// </summary>
        public IList<IFormUIExtender> GetFormUIExtenders()
        {
            if (arePlugInsEnabled)
            {
                if (_hasEverLookedUpFormUIExtenderPlugInCache)
                {
                    return _formUIExtendersPlugInCache;
                }
                // All modules implementing IFormUIExtender are collected in load order on the
                // first call, and that list is cached.
                _formUIExtendersPlugInCache=new List<IFormUIExtender>();
                _hasEverLookedUpFormUIExtenderPlugInCache=true;

                IPlugInModule[] plugInModules=AllPlugInModules;

                if (plugInModules!=null)
                {
                    foreach (IPlugInModule plugInModule in plugInModules)
                    {
                        if (plugInModule is IFormUIExtender)
                        {
                            IFormUIExtender formUIExtenderPlugIn=plugInModule as IFormUIExtender;
                            _formUIExtendersPlugInCache.Add(formUIExtenderPlugIn);
                        }
                    }
                }
                return _formUIExtendersPlugInCache;
            }
            return new List<IFormUIExtender>();
        }

        /// <summary>
        ///   Gets all instances of the web project extender PlugIns.
        /// </summary>
        public IList<IWebProjectExtender> GetWebProjectExtenders()
        {
            if (arePlugInsEnabled)
            {
                if (_hasEverLookedUpWebProjectExtenderPlugInCache)
                {
                    return _webProjectExtenderPlugInCache;
                }
                // All modules implementing IWebProjectExtender are collected in load order on the
                // first call, and that list is cached.
                _webProjectExtenderPlugInCache=new List<IWebProjectExtender>();
                _hasEverLookedUpWebProjectExtenderPlugInCache=true;

                IPlugInModule[] plugInModules=AllPlugInModules;

                if (plugInModules!=null)
                {
                    foreach (IPlugInModule plugInModule in plugInModules)
                    {
                        if (plugInModule is IWebProjectExtender)
                        {
                            IWebProjectExtender webProjectExtenderPlugIn=plugInModule as IWebProjectExtender;
                            _webProjectExtenderPlugInCache.Add(webProjectExtenderPlugIn);
                        }
                    }
                }
                return _webProjectExtenderPlugInCache;
            }
            return new List<IWebProjectExtender>();
        }


        /// <summary>
        ///   Gets all assemblies loaded in the whole AppDomain. Including all loaded plug-in assemblies.
        /// 
        /// It tries all types in an assembly.
        ///    It omits all assemblies that either do not have any classes or that cause a type load exception
        /// when retrieving their classes. This is useful when using plug-ins that are only intended
        /// for the main Windows app and which use BAL code for the core app and which are loaded inside a web application. 
        /// </summary>
        public Assembly[] AllAvailableAssemblies
        {
            get
            {
                // Loading runs first, so plug-in assemblies taken from the folder are already in
                // the AppDomain when the snapshot below is taken. After the first load this call
                // does no further loading.
                checkLoadPlugIns();

                if (_allAvailableAssemblies==null)
                {
                    Assembly[] assemblies=AppDomain.CurrentDomain.GetAssemblies();
                    List<Assembly> assembliesToReturn=new List<Assembly>();
                    foreach (Assembly assembly in assemblies)
                    {
                        try
                        {
                            // try getting types...
                            assembly.GetTypes();
                            assembliesToReturn.Add(assembly);
                        }
                        catch (ReflectionTypeLoadException typeLoadException)
                        {
                            // do not include this assembly...
                            LogCentral.Current.LogInfo(String.Format("Ignoring type load exception for assembly '{0}'. This usually occurs inside a web application for plug-ins that are only intended for the main Windows application.", assembly.GetName().Name), typeLoadException);
                        }
                    }
                    // Sorted case-insensitively by simple assembly name. This gives FindType a
                    // fixed search order that does not depend on the order in which assemblies
                    // were loaded.
                    assembliesToReturn.Sort(
                        delegate(Assembly a, Assembly b)
                            {
                                return string.Compare(a.GetName().Name, b.GetName().Name, true);
                            });
                    _allAvailableAssemblies=assembliesToReturn.ToArray();
                }

                return _allAvailableAssemblies;
            }
        }

        /// <summary>
        /// Gets all plug-in assemblies.
        /// </summary>
        public IPlugInAssembly[] AllPlugInAssemblies
        {
            get
            {
                // If the first load threw, _loadedPlugIns is already set, so later calls do not
                // retry and this array stays null. Callers such as the typed getters check for
                // null before using it.
                if (_allPlugInAssemblies==null)
                {
                    checkLoadPlugIns();
                }
                return _allPlugInAssemblies;
            }
        }

        /// <summary>
        /// Gets all plug-in modules, which are obtained from all plug-in assemblies.
        /// </summary>
        public IPlugInModule[] AllPlugInModules
        {
            get
            {
                if (_allPlugInModules==null)
                {
                    checkLoadPlugIns();
                }
                return _allPlugInModules;
            }
        }

        #region Private helper methods

        /// <summary>
        /// For each type in assembly a whose interface list contains exactly T, including T
        /// inherited through another interface, a non-abstract type is instantiated and added to
        /// list. Interfaces are abstract, so an interface deriving from T is skipped.
        /// Activator.CreateInstance needs a public parameterless constructor, and that exception is
        /// not caught here, so it reaches the caller's catch block.
        /// </summary>
        private static void doGetAllTypes<T>(ICollection<T> list, Assembly a)
        {
            if (a!=null)
            {
                try
                {
                    Type[] assemblyTypes=a.GetTypes();
                    foreach (Type type in assemblyTypes)
                    {
                        // GetInterfaces returns every interface the type implements, including
                        // those from base types and from interfaces it inherits.
                        Type[] interfaces=type.GetInterfaces();
                        foreach (Type iface in interfaces)
                        {
                            if (iface==typeof (T))
                            {
                                if (!type.IsAbstract)
                                {
                                    // create a temp instance for type test...
                                    T tempInstance=(T) Activator.CreateInstance(type);
                                    // nodupe becomes true when the list already holds an instance
                                    // of the same runtime type, and in that case the new instance
                                    // is dropped.
                                    bool nodupe=false;
               
                                    // note: we can't use a generic KeyValue list to test for duplicates since many
                                    // of those plugins can't be keyed by a string
                                    // so do it manually and once
                                    foreach (T t in list)
                                    {
                                        if (t.GetType() == tempInstance.GetType())
                                        {
                                            nodupe=true;
                                            break;
                                        }              
                                    }

                                    // only add a new instance if it hasn't been added before
                                    if (nodupe)
                                    {
                                        // Both breaks leave the interface loop, so each type is
                                        // instantiated at most once and the scan moves on to the
                                        // next type.
                                        break;
                                    }
                                    list.Add(tempInstance);
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (ReflectionTypeLoadException rtle)
                {
                    // do not include this assembly...
                    LogCentral.Current.LogInfo(string.Format("Ignoring type load exception for assembly '{0}'. This usually occurs inside a web application for plug-ins that are only intended for the main Windows application.", a.GetName().Name), rtle);
                }
            }
        }

        private void checkLoadPlugIns()
        {
            // When plug-ins are enabled, this loads once and afterwards only checks for null. When
            // disabled, it reassigns fresh empty arrays on every call.
            if (arePlugInsEnabled)
            {
                if (_loadedPlugIns==null)
                {
                    List<IPlugInAssembly> plugInAssemblies=new List<IPlugInAssembly>(new IPlugInAssembly[0]);
                    List<IPlugInModule> plugInModules=new List<IPlugInModule>(new IPlugInModule[0]);
                    _loadedPlugIns=new List<Assembly>();

                    // Note: when configured use only the assemblies already loaded
                    if (ConvertHelper.ToBoolean(ConfigurationManager.AppSettings["loadPlugInsFromLoadedAssembliesOnly"]))
                    {
                        // Every assembly in the AppDomain, including the host's own and framework
                        // assemblies, is probed by reflection for IPlugInAssembly implementations.
                        Assembly[] assemblies=AppDomain.CurrentDomain.GetAssemblies();
                        foreach (Assembly assembly in assemblies)
                        {
                            Assembly loadedAssembly=tryLoadPlugInFile(assembly, plugInAssemblies, plugInModules);
                            if (loadedAssembly!=null)
                            {
                                _loadedPlugIns.Add(loadedAssembly);
                            }
                        }
                    }
                    else
                    {
                        // Note: otherwise use only application plugin folder
                        DirectoryInfo applicationPlugInsFolder=Host.Current.ApplicationPlugInsFolder;
                        // A null or missing folder leaves both arrays empty. GetFiles with a
                        // pattern only lists the top directory, so subfolders are not searched.
                        if (applicationPlugInsFolder!=null && applicationPlugInsFolder.Exists)
                        {
                            foreach (FileInfo fileInfo in applicationPlugInsFolder.GetFiles("*.dll"))
                            {
                                Assembly loadedAssembly=tryLoadPlugInFile(fileInfo, plugInAssemblies, plugInModules);
                                if (loadedAssembly!=null)
                                {
                                    _loadedPlugIns.Add(loadedAssembly);
                                }
                            }
                        }
                    }
                    // Both arrays are assigned only after every candidate has been processed. An
                    // exception escaping from the loop leaves them null while _loadedPlugIns is
                    // already set.
                    _allPlugInAssemblies=plugInAssemblies.ToArray();
                    _allPlugInModules=plugInModules.ToArray();
                }
            }
            else
            {
                _allPlugInAssemblies=new IPlugInAssembly[0];
                _allPlugInModules=new IPlugInModule[0];
            }
        }

        /// <summary>
        /// Instantiates each IPlugInAssembly in the given assembly, sets its Host and calls
        /// Initialize. It then checks IsActive, so Initialize can decide whether the plug-in is
        /// used. Active ones have their modules loaded and are added to plugInAssemblies. The
        /// method returns the assembly whenever at least one implementation was found, even if all
        /// were inactive, and null when none were found.
        /// </summary>
        private Assembly tryLoadPlugInFile(Assembly assembly, ICollection<IPlugInAssembly> plugInAssemblies,
                                           ICollection<IPlugInModule> plugInModules)
        {
            if (arePlugInsEnabled)
            {
                try
                {
                    List<IPlugInAssembly> loadedPlugInAssemblies=new List<IPlugInAssembly>();
                    doGetAllTypes(loadedPlugInAssemblies, assembly);

                    if (loadedPlugInAssemblies.Count>0)
                    {
                        foreach (IPlugInAssembly plugInAssembly in loadedPlugInAssemblies)
                        {
                            // The as cast yields null when the current host does not implement
                            // IPlugInHost, and the plug-in then receives a null Host.
                            plugInAssembly.Host=Host.Current as IPlugInHost;
                            plugInAssembly.Initialize();

                            if (plugInAssembly.IsActive)
                            {
                                LogCentral.Current.LogInfo(string.Format("PlugIn assembly '{0}' successfully initialized.",
                                                                      plugInAssembly.Name));

                                // Modules are collected before the assembly itself is added to the
                                // list.
                                initializePlugInAssemblyModules(plugInAssembly, plugInModules);
                                plugInAssemblies.Add(plugInAssembly);
                            }
                            else
                            {
                                LogCentral.Current.LogInfo(
                                    string.Format(
                                        "NOT initializing and adding plug-in assembly '{0}', because it is inactive.",
                                        plugInAssembly.Name));
                            }
                        }
                        return assembly;
                    }
                    return null;
                }
                catch (Exception ex)
                {
                    string error=string.Format("Error loading plug-in from assembly '{0}' (location '{1}').",
                                                assembly.FullName, assembly.Location);
                    LogCentral.Current.LogError(error, ex);

                    // Without a subscriber the failure is rethrown as ApplicationException and
                    // escapes checkLoadPlugIns and the constructor. If a subscriber sets Cancel,
                    // null is returned and loading continues with the next candidate.
                    bool throwException=true;
                    // The event is copied to a local first so that an unsubscribe on another
                    // thread between the null check and the call cannot leave a null delegate to
                    // invoke.
                    EventHandler<PluginLoadFailedEventArgs> pluginLoadFailed=PluginLoadFailed;
                    if (pluginLoadFailed!=null)
                    {
                        PluginLoadFailedEventArgs e=new PluginLoadFailedEventArgs(ex);
                        pluginLoadFailed(this, e);
                        throwException=!e.Cancel;
                    }

                    if (throwException)
                    {
                        throw new ApplicationException(error, ex);
                    }

                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Same flow as the Assembly overload, but it starts from a file. An assembly already
        /// loaded under the same file name is reused instead of loading the file again.
        /// </summary>
        private Assembly tryLoadPlugInFile(FileSystemInfo file, ICollection<IPlugInAssembly> plugInAssemblies,
                                           ICollection<IPlugInModule> plugInModules)
        {
            if (arePlugInsEnabled)
            {
                try
                {
                    Assembly loadedAssembly;
                    // Only file names are compared, not folders. For example, if foo.dll is
                    // already loaded from the application folder, PlugIns\Foo.dll is not loaded
                    // and the assembly that is already loaded is probed instead.
                    if (isAssemblyLoaded(file.FullName, out loadedAssembly))
                    {
                        LogCentral.Current.LogInfo(
                            string.Format("NOT loading plug-in assembly '{0}', because it is already loaded.",
                                          file.FullName));
                    }
                    else
                    {
                        LogCentral.Current.LogInfo(
                            string.Format("Loading plug-in assembly '{0}' with Assembly.LoadFile().",
                                          file.FullName));
                        // LoadFile loads that exact path, and its dependencies are not probed from
                        // the plug-in folder. The AssemblyResolve handler subscribed in Initialize
                        // can supply them from the application folder or its PlugIns subfolder.
                        loadedAssembly=Assembly.LoadFile(file.FullName);
                        LogCentral.Current.LogInfo(
                            string.Format("Successfully loaded plug-in assembly '{0}' with Assembly.LoadFile().",
                                          file.FullName));
                    }

                    List<IPlugInAssembly> loadedPlugInAssemblies=new List<IPlugInAssembly>();
                    doGetAllTypes(loadedPlugInAssemblies, loadedAssembly);

                    if (loadedPlugInAssemblies.Count>0)
                    {
                        foreach (IPlugInAssembly plugInAssembly in loadedPlugInAssemblies)
                        {
                            plugInAssembly.Host=Host.Current as IPlugInHost;
                            plugInAssembly.Initialize();

                            if (plugInAssembly.IsActive)
                            {
                                LogCentral.Current.LogInfo(string.Format("PlugIn assembly '{0}' successfully initialized.",
                                                                      plugInAssembly.Name));

                                initializePlugInAssemblyModules(plugInAssembly, plugInModules);
                                plugInAssemblies.Add(plugInAssembly);
                            }
                            else
                            {
                                LogCentral.Current.LogInfo(
                                    string.Format(
                                        "NOT initializing and adding plug-in assembly '{0}', because it is inactive.",
                                        plugInAssembly.Name));
                            }
                        }
                        return loadedAssembly;
                    }
                    return null;
                }
                catch (Exception ex)
                {
                    // The message is built from a resource string with the file's name and full
                    // path. The rest of the failure handling matches the Assembly overload: log,
                    // ask subscribers, then rethrow unless cancelled.
                    string error=string.Format(Resources.SR_PlugInManager_TryLoadPlugInFile_LoadingPluginFileFrom,
                                                file.Name, file.FullName);
                    LogCentral.Current.LogError(error, ex);

                    bool throwException=true;
                    EventHandler<PluginLoadFailedEventArgs> pluginLoadFailed=PluginLoadFailed;
                    if (pluginLoadFailed!=null)
                    {
                        PluginLoadFailedEventArgs e=new PluginLoadFailedEventArgs(ex);
                        pluginLoadFailed(this, e);
                        throwException=!e.Cancel;
                    }

                    if (throwException)
                    {
                        throw new ApplicationException(error, ex);
                    }

                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Matches case-insensitively on file name only, and the first loaded assembly with the
        /// same file name wins.
        /// </summary>
        private static bool isAssemblyLoaded(string filePath, out Assembly a)
        {
            string fileName=Path.GetFileName(filePath);

            Assembly[] loadedAssemblies=AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly loadedAssembly in loadedAssemblies)
            {
                string loadedAssemblyFilePath;
                try
                {
                    loadedAssemblyFilePath=loadedAssembly.Location;
                }
                catch (NotSupportedException)
                {
                    continue;
                }
                string loadedAssemblyName=Path.GetFileName(loadedAssemblyFilePath);
                if (String.Compare(fileName, loadedAssemblyName, true)==0)
                {
                    a=loadedAssembly;
                    return true;
                }
            }
            a=null;
            return false;
        }

        /// <summary>
        /// Instantiates every IPlugInModule type found through plugInAssembly.Assembly. Each module
        /// gets the host and is initialized before it is added to plugInModules. Because
        /// doGetAllTypes receives a new list, modules are only de-duplicated within this one
        /// assembly.
        /// </summary>
        private static void initializePlugInAssemblyModules(IPlugInAssembly plugInAssembly,
                                                            ICollection<IPlugInModule> plugInModules)
        {
            List<IPlugInModule> loadedPlugInModules=new List<IPlugInModule>();
            doGetAllTypes(loadedPlugInModules, plugInAssembly.Assembly);

            foreach (IPlugInModule plugInModule in loadedPlugInModules)
            {
                plugInModule.Host=Host.Current as IPlugInHost;
                plugInModule.Initialize();

                if (plugInAssembly.IsActive)
                {
                    LogCentral.Current.LogInfo(string.Format("PlugIn module '{0}' successfully initialized.",
                                                          plugInModule.Name));
                    plugInModules.Add(plugInModule);
                }
                else
                {
                    LogCentral.Current.LogInfo(
                        string.Format("NOT loading plug-in module '{0}', because it is inactive.",
                                      plugInAssembly.Name));
                }
            }
        }

        private static string normalizeExtension(string extension)
        {
            // Trim removes dots from both ends and the result is lower-cased, so "..Abc." becomes
            // "abc". Null and empty strings are returned unchanged.
            return String.IsNullOrEmpty(extension) ? extension : extension.Trim(new char[] {'.'}).ToLowerInvariant();
        }

        private Assembly currentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            lock(_thisLock)
            {
                if (_isInsideAssemblyResolve)
                {
                    // Returning null leaves the nested request unresolved rather than entering the
                    // file search again.
                    return null;
                }
                _isInsideAssemblyResolve=true;

                try
                {
                    Assembly[] assemblies=AppDomain.CurrentDomain.GetAssemblies();
                    foreach (Assembly assembly in assemblies)
                    {
                        AssemblyName assemblyName=assembly.GetName();
                        if (assemblyName.FullName==args.Name)
                        {
                            return assembly;
                        }
                    }

                    // if real assembly could not be resolved by default then try by file naming convention
                    return tryResolveAssembly(args.Name);
                }
                finally
                {
                    // The flag is cleared in finally, so a throwing LoadFrom does not block every
                    // later resolve request.
                    _isInsideAssemblyResolve=false;
                }
            }
        }

        /// <summary>
        ///  This is necessary to resolve assemblies that inherit an interface from a plug in, that would
        /// otherwise not get resolved!!!
        /// 
        /// May be more than one folder: current dir and current dir\plugins
        /// </summary>
        private Assembly tryResolveAssembly(string fullName)
        {
            string[] name=fullName.Split(new char[]{','});
            string fileName=name[0].Trim() + ".dll";

            // The search base is the folder of the assembly that contains this manager, not the
            // current directory.
            string assemblyLocation=GetType().Assembly.Location;
            if (assemblyLocation==null)
            {
                return null;
            }

            FileInfo assemblyFile=new FileInfo(assemblyLocation);
            DirectoryInfo assemblyDir=assemblyFile.Directory;
            if (assemblyDir==null)
            {
                return null;
            }

            // filePathPlugIns points at a file in that folder and filePathPlugIn at one in its
            // PlugIns subfolder. The folder itself is checked first.
            FileInfo filePathPlugIns=new FileInfo(Zeta.EnterpriseLibrary.Common.IO.PathHelper.Combine(assemblyDir.FullName, fileName));
            FileInfo filePathPlugIn=new FileInfo(Zeta.EnterpriseLibrary.Common.IO.PathHelper.Combine(assemblyDir.FullName, "PlugIns", fileName));
            if (filePathPlugIns.Exists)
            {
                // The file is loaded without comparing its version or public key token with the
                // requested name.
                return Assembly.LoadFrom(filePathPlugIns.FullName);
            }
            if (filePathPlugIn.Exists)
            {
                return Assembly.LoadFrom(filePathPlugIn.FullName);
            }
            return null;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Host.Current.WantDisablePlugIns is read on the first access only. Changing it afterwards
        /// does not affect this instance.
        /// </summary>
        private bool arePlugInsEnabled
        {
            get
            {
                if (!_arePlugInsEnabled.HasValue)
                {
                    _arePlugInsEnabled=!Host.Current.WantDisablePlugIns;
                }
                return _arePlugInsEnabled.Value;
            }
        }

        #endregion

        /// <summary>
        /// Raised from either tryLoadPlugInFile overload when loading a plug-in fails. Setting
        /// Cancel on the event arguments skips that plug-in instead of rethrowing the failure as
        /// ApplicationException.
        /// </summary>
        public event EventHandler<PluginLoadFailedEventArgs> PluginLoadFailed;
    }
}
