/*
 * Finds workflow store behaviour classes by scanning each assembly the plug-in manager reports for
 * concrete subclasses of WorkflowStoreBehaviourBase. It offers two lazily filled caches: the full
 * type names, and one instance of each class created through its parameterless constructor and
 * viewed as IWorkflowStoreBehaviourVisualInformation. Each property scans on its first read and
 * then returns the same array, so assemblies that appear later are not seen by that factory
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Zeta.EnterpriseLibrary.Common.Collections;
using Zeta.EnterpriseLibrary.Logging;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.WorkflowStoreBehaviours
{
	public sealed class WorkflowStoreBehaviourFactory
	{
		internal WorkflowStoreBehaviourFactory()
		{
			LogCentral.Current.LogInfo(String.Format("[WF] Constructing workflow store behaviour factory instance."));
		}

		#region Properties
		public string[] AllAvailableTypeNames
		{
		    get { return _allAvailableTypeNames ?? (_allAvailableTypeNames = GetAllAvailableTypeNames()); }
		}

        public IWorkflowStoreBehaviourVisualInformation[] AllAvailableTypes
		{
		    get { return _allAvailableTypes ?? (_allAvailableTypes = GetAllAvailableTypes()); }
		}
		#endregion Properties

		#region private methods
		private static string[] GetAllAvailableTypeNames()
		{
			Set<string> names = new Set<string>();
			// A null assembly list gives an empty array rather than an error, and null entries in
			// it are skipped.
			Assembly[] assemblies = Code.AppHost.Host.Current.PlugInManager.AllAvailableAssemblies;
			if(null != assemblies)
			{
				foreach(Assembly assembly in assemblies)
				{
					GetAllAvailableTypeNames(ref names, assembly);
				}
			}
			return names.ToArray();
		}

        private static IWorkflowStoreBehaviourVisualInformation[] GetAllAvailableTypes()
		{
            List<IWorkflowStoreBehaviourVisualInformation> list = new List<IWorkflowStoreBehaviourVisualInformation>();
			Assembly[] assemblies = Code.AppHost.Host.Current.PlugInManager.AllAvailableAssemblies;
			if(null != assemblies)
			{
				foreach(Assembly assembly in assemblies)
				{
					GetAllAvailableTypes(ref list, assembly);
				}
			}
			return list.ToArray();
		}
		private static void GetAllAvailableTypeNames(ref Set<string> list, Assembly assembly)
		{
			if(null == assembly)
			{
				return;
			}
			// Types in the assembly that cannot be loaded are skipped; the rest are still scanned.
			Type[] types = GetLoadableTypes(assembly);
			foreach(Type type in types)
			{
				// IsSubclassOf excludes WorkflowStoreBehaviourBase itself but includes indirect
				// subclasses; abstract classes are dropped because they cannot be instantiated.
				if(type.IsSubclassOf(typeof(WorkflowStoreBehaviourBase)) && !type.IsAbstract)
				{
					list.Add(type.FullName);
				}
			}
		}

        private static void GetAllAvailableTypes(ref List<IWorkflowStoreBehaviourVisualInformation> list, Assembly assembly)
		{
			if(null == assembly)
			{
				return;
			}
			Type[] types = GetLoadableTypes(assembly);
			foreach(Type type in types)
			{
				if(type.IsSubclassOf(typeof(WorkflowStoreBehaviourBase)) && !type.IsAbstract)
				{
                    // Activator.CreateInstance needs a public parameterless constructor, and the
                    // cast throws InvalidCastException for a subclass that does not implement the
                    // interface.
                    list.Add((IWorkflowStoreBehaviourVisualInformation)Activator.CreateInstance(type));
				}
			}
		}
		/// <summary>
		/// On ReflectionTypeLoadException, Types holds null in each slot whose type failed to load,
		/// and those nulls are filtered out so the scan can go on.
		/// </summary>
		private static Type[] GetLoadableTypes(Assembly assembly)
		{
			try
			{
				return assembly.GetTypes();
			}
			catch(ReflectionTypeLoadException ex)
			{
				List<Type> loaded = new List<Type>();
				foreach(Type type in ex.Types)
				{
					if(null != type)
					{
						loaded.Add(type);
					}
				}
				return loaded.ToArray();
			}
		}
		#endregion private methods

		#region private data
		private string[] _allAvailableTypeNames = null;
        private IWorkflowStoreBehaviourVisualInformation[] _allAvailableTypes = null;
		#endregion private data
	}
}
