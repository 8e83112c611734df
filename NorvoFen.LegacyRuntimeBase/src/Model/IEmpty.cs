namespace NorvoFen.LegacyRuntimeBase.Model
{
	/// <summary>
	/// Designates an empty value.
	/// </summary>
	public interface IEmpty
	{
		/// <summary>
		/// Returns true if this instance is empty.
		/// </summary>
		bool IsEmpty
		{
			// Callers should check this before reading the instance's other values.
			get;
		}
	}
}
