using System;
using NorvoFen.RuntimeBase.Code.Sys.Properties;


namespace NorvoFen.RuntimeBase.Code.Sys.Properties
{
	/// <summary>
	/// Contains event data for the validate-value events.
	/// </summary>
    public class PropertySpecEventArgs : EventArgs
	{
		/// <summary>
		/// Fixed for the lifetime of the event data. Value, by contrast, can be replaced.
		/// </summary>
		private readonly PropertySpec _property;
		/// <summary>
		/// Not readonly: the public setter lets handlers of the validate-value events substitute
		/// the proposed value.
		/// </summary>
		private object _value;

		/// <summary>
		/// Initializes a new instance of the <see cref="PropertySpecEventArgs"/> class for the
		/// specified property specification and value.
		/// </summary>
		/// <param name="property">The <see cref="PropertySpec"/> whose value is being validated.</param>
		/// <param name="val">The proposed new value of the specified property.</param>
		public PropertySpecEventArgs(PropertySpec property, object val)
		{
			// There is no null check, so Property returns whatever was passed in.
			_property = property;
			_value = val;
		}

		/// <summary>
		/// Gets the property specification providing information about the property
		/// whose value is being validated.
		/// </summary>
		/// <value>The specification of the property being validated.</value>
		/// <remarks>
		/// This member is read-only.
		/// </remarks>
		public PropertySpec Property { get { return _property; } }

		/// <summary>
		/// Gets or sets the property value being validated.
		/// </summary>
		/// <value>The proposed new value of the property.</value>
		public object Value { get { return _value; } set { _value = value; } }
	}
}
