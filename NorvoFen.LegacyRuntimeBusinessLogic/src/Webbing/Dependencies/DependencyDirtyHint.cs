using System;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Dependencies;

/// <summary>
/// Hints that affect the dependency semantic.
/// </summary>
[Flags]
public enum DependencyDirtyHint
{
	/// <summary>
	/// Forces to mark dependent objects with Refdirty
	/// </summary>
	ForcePageRefDirty = 1,

	/// <summary>
	/// Forces to mark dependent objects with Navdirty
	/// </summary>
	ForcePageNavDirty = 2,

	/// <summary>
	/// Forces to mark dependent objects with Selfdirty
	/// </summary>
	ForcePageSelfDirty = 4,
}
