namespace NorvoFen.LegacyRuntimeBase.Sys.Events
{
	/// <summary>
	/// Like <see cref="System.Action{T1,T2}"/> but compatible with C# 2.0.
	/// </summary>

	// ReSharper disable UnusedTypeParameter
	public delegate void ZetaAction<in T1, in T2>(T1 arg1, T2 arg2);
	// ReSharper restore UnusedTypeParameter
}
