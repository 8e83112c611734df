using System.ComponentModel;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.Helper
{
	/// <summary>
	/// Base class for property grid helpers that work on one style field definition.
	/// </summary>
	public class StyleFieldDefinitionPropertyGridProviderBase
	{
		#region Private fields

		readonly WebStyleFieldDefinitionBase _owner;

		#endregion

		#region Constructors

		protected StyleFieldDefinitionPropertyGridProviderBase(WebStyleFieldDefinitionBase owner)
		{
			_owner = owner;
		}

		#endregion

		#region Protected properties

		/// <summary>
		/// Hidden from the property grid so the owner is not shown as an editable property.
		/// </summary>
		[Browsable(false)]
		protected WebStyleFieldDefinitionBase Owner
		{
			get { return _owner; }
		}

		#endregion
	}
}
