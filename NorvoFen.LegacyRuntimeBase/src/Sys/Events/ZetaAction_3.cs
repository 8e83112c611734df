namespace NorvoFen.LegacyRuntimeBase.Sys.Events
{
	/// <summary>
	/// Like <see cref="System.Action{T1,T2,T3}"/> but compatible with C# 2.0.
	/// </summary>

	// ReSharper disable UnusedTypeParameter
	public delegate void ZetaAction<in T1, in T2, in T3>(T1 arg1, T2 arg2, T3 arg3);
	// ReSharper restore UnusedTypeParameter
}
