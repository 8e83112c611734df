using System;

namespace NorvoFen.RuntimeBusinessLogic.Annotations
{
	/// <summary>
	/// Describes kind of use for attributed entity. Apply to any member or type.
	/// <code>[MeansImplicitUse(ImplicitUseKindFlags.Assign)]</code>
	/// </summary>
	[Flags]
	public enum ImplicitUseKindFlags
	{
		/// <summary>
		/// Default combines the values 1, 2 and 4, which gives 7. It does not include
		/// InstantiatedNoFixedConstructorSignature (8).
		/// </summary>
		Default = Access | Assign | InstantiatedWithFixedConstructorSignature,

		/// <summary>
		/// Only entity marked with attribute considered used.
		/// </summary>
		Access = 1,

		/// <summary>
		/// Indicates implicit assignment to a member.
		/// </summary>
		Assign = 2,

		/// <summary>
		/// Indicates implicit instantiation of a type with fixed constructor signature.
		/// That means any unused constructor parameters won't be reported as such.
		/// </summary>
		InstantiatedWithFixedConstructorSignature = 4,

		/// <summary>
		/// Indicates implicit instantiation of a type.
		/// </summary>
		InstantiatedNoFixedConstructorSignature = 8
	}
}
