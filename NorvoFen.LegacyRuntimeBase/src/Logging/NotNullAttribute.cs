using System;

namespace NorvoFen.LegacyRuntimeBase.Logging
{
	/// <summary>
	/// Code analysis marker beside ReSharperAttributes.cs: the marked element's value is never null.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Delegate | AttributeTargets.Field)]
	public sealed class NotNullAttribute : Attribute
	{
	}
}
