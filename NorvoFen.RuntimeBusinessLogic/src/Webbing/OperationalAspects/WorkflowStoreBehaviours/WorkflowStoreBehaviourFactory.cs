using System;
using System.Collections.Generic;
using System.Reflection;
using Ralvenor.EnterpriseLibrary.Common.Collections;
using Ralvenor.EnterpriseLibrary.Logging;
using NorvoFen.RuntimeBusinessLogic.AppHost;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.OperationalAspects.WorkflowStoreBehaviours
{
	/// <summary>
	/// Creates instances of all available workflow store behaviour classes.
	/// </summary>
	public sealed class WorkflowStoreBehaviourFactory
	{
		/// <summary>
		/// Reference to the runtime business logic host that provides the plug-in assemblies.
		/// </summary>
		private readonly IRuntimeBusinessLogicHost _host;

		/// <summary>
		/// Names of all types available.
		/// </summary>
		private string[] _allAvailableTypeNames;

		/// <summary>
		/// All types available.
		/// </summary>
		private IWorkflowStoreBehaviourVisualInformation[] _allAvailableTypes;

		/// <summary>
		/// Internal so the manager's StoreBehaviourFactory property is the only source of
		/// instances.
		/// </summary>
		internal WorkflowStoreBehaviourFactory(IRuntimeBusinessLogicHost host)
		{
			_host = host;
			LogCentral.Current.LogInfo(String.Format("[WF] Constructing workflow store behaviour factory instance."));
		}

		/// <summary>
		/// Returns the names of all types currently available.
		/// </summary>
		public string[] AllAvailableTypeNames
		{
			get
			{
				// Computed once and cached; plug-in assemblies added later are not seen by this
				// instance.
				return _allAvailableTypeNames ?? (_allAvailableTypeNames = GetAllAvailableTypeNames());
			}
		}

		/// <summary>
		/// Returns all types available.
		/// </summary>
		public IWorkflowStoreBehaviourVisualInformation[] AllAvailableTypes
		{
			get
			{
				// Cached like the names, so each behaviour type is instantiated only once per
				// factory.
				return _allAvailableTypes ?? (_allAvailableTypes = GetAllAvailableTypes());
			}
		}

		/// <summary>
		/// Returns the names of all types currently available.
		/// </summary>
		private string[] GetAllAvailableTypeNames()
		{
			// A Set, so a type name found in two assemblies is listed once.
			Set<string> typeNames = new Set<string>();

			Assembly[] assemblies = _host.PlugInManager.AllAvailableAssemblies;
			if (assemblies != null)
			{
				foreach (Assembly assembly in assemblies)
				{
					GetAllAvailableTypeNames(ref typeNames, assembly);
				}
			}

			return typeNames.ToArray();
		}

		/// <summary>
		/// Returns all types currently available.
		/// </summary>
		private IWorkflowStoreBehaviourVisualInformation[] GetAllAvailableTypes()
		{
			List<IWorkflowStoreBehaviourVisualInformation> types = new List<IWorkflowStoreBehaviourVisualInformation>();

			Assembly[] assemblies = _host.PlugInManager.AllAvailableAssemblies;
			if (assemblies != null)
			{
				foreach (Assembly assembly in assemblies)
				{
					GetAllAvailableTypes(ref types, assembly);
				}
			}

			// Unlike the names, this list keeps duplicates if one assembly is offered twice.
			return types.ToArray();
		}

		/// <summary>
		/// Read all available type names from the specified assembly.
		/// </summary>
		/// <param name="list">Reference to list of previously found type names.</param>
		/// <param name="assembly">Assembly to be processed</param>
		private static void GetAllAvailableTypeNames(ref Set<string> list, Assembly assembly)
		{
			// invalid call
			if (assembly == null)
			{
				return;
			}

			// get a list of all available types, filter write store behaviours and
			// extract their names
			Type[] types = assembly.GetTypes();
			foreach (Type type in types)
			{
				if (type.IsSubclassOf(typeof(WorkflowStoreBehaviourBase)) && !type.IsAbstract)
				{
					list.Add(type.FullName);
				}
			}
		}

		/// <summary>
		/// Read all available types from the specified assembly.
		/// </summary>
		/// <param name="list">Reference to list of previously found types.</param>
		/// <param name="assembly">Assembly to be processed.</param>
		private static void GetAllAvailableTypes(ref List<IWorkflowStoreBehaviourVisualInformation> list, Assembly assembly)
		{
			// invalid call
			if (assembly == null)
			{
				return;
			}

			// get a list of all available types, filter write store behaviours and
			// create their instances
			Type[] types = assembly.GetTypes();
			foreach (Type type in types)
			{
				if (type.IsSubclassOf(typeof(WorkflowStoreBehaviourBase)) && !type.IsAbstract)
				{
					// Each behaviour needs a public parameterless constructor and must implement
					// IWorkflowStoreBehaviourVisualInformation, or this throws.
					list.Add((IWorkflowStoreBehaviourVisualInformation)Activator.CreateInstance(type));
				}
			}
		}

	}
}
