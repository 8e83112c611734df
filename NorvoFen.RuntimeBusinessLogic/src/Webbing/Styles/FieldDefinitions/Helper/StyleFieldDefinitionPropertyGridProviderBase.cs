/*
 * Wraps a style field definition for a property grid, passing IsRequired and HideLabel reads and
 * writes straight to the owning definition. Subclasses can override either property and reach the
 * definition through Owner.
 */
using System.ComponentModel;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.Helper
{
	public class StyleFieldDefinitionPropertyGridProviderBase
	{
		#region Private fields

		readonly WebStyleFieldDefinitionBase _owner;

		#endregion

		#region Constructors

		protected internal StyleFieldDefinitionPropertyGridProviderBase(WebStyleFieldDefinitionBase owner)
		{
			_owner = owner;
		}

		#endregion

		#region Protected properties

		/// <summary>
		/// Hidden from property grids, so the wrapped definition is not shown as a property.
		/// </summary>
		[Browsable(false)]
		protected WebStyleFieldDefinitionBase Owner
		{
			get { return _owner; }
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Whether the field needs a value.
		/// </summary>
		public virtual bool IsRequired
		{
			get { return _owner.IsRequired; }
			set { _owner.IsRequired = value; }
		}

		/// <summary>
		/// Whether the field's label is hidden.
		/// </summary>
		public virtual bool HideLabel
		{
			get { return _owner.HideLabel; }
			set { _owner.HideLabel = value; }
		}

		#endregion
	}
}
