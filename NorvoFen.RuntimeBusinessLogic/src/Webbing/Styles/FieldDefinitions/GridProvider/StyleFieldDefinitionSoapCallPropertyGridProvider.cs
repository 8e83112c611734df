/*
 * Shows the Url of a SOAP call style field definition in a property grid, reading and writing
 * straight through to the owning definition.
 */
using System.ComponentModel;
using NorvoFen.RuntimeBase.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider
{
	public class StyleFieldDefinitionSoapCallPropertyGridProvider :
		StyleFieldDefinitionPropertyGridProviderGeneralPurposeBase
	{
		#region Public Constructors (1) 

		public StyleFieldDefinitionSoapCallPropertyGridProvider(WebStyleFieldDefinitionBase owner) : base(owner)
		{
		}

		#endregion Constructors

		#region Public Properties (1) 

		/// <summary>
		/// The grid label and category come from StyleFieldResources by key; setting Url changes
		/// the owner at once.
		/// </summary>
		[LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_Url", typeof(StyleFieldResources))]
		[LocalizableCategory("Str_StyleFieldGridProvider_Category_Settings", typeof(StyleFieldResources))]
		public string Url
		{
			get { return Owner.Url; }
			set { Owner.Url = value; }
		}

		#endregion Properties

		#region Protected Properties (1) 

		/// <summary>
		/// Hidden from the grid; the cast throws InvalidCastException if the owner given to the
		/// constructor is not a WebStyleFieldDefinitionSoapCall.
		/// </summary>
		[Browsable(false)]
		protected WebStyleFieldDefinitionSoapCall Owner
		{
			get { return (WebStyleFieldDefinitionSoapCall) base.Owner; }
		}

		#endregion Properties
	}
}
