namespace NorvoFen.LegacyRuntimeBase.Logging
{
	/// <summary>
	/// Use this to describe the condition that should be
	/// verified against the value.
	/// </summary>
	public enum AssertionConditionType
	{
		/// <summary>
		/// Indicates that condition is true
		/// </summary>
		IS_TRUE,

		/// <summary>
		/// Indicates that condition is false
		/// </summary>
		IS_FALSE,

		/// <summary>
		/// Indicates that specified value is null
		/// </summary>
		IS_NULL,

		/// <summary>
		/// Indicates that specified value is not null
		/// </summary>
		IS_NOT_NULL,
	}
}
