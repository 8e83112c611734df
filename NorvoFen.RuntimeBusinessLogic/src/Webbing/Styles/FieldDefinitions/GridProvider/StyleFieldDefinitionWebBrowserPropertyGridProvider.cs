/*
 * Exposes a web browser field definition's initial URL and its online-module-event switch to a
 * property grid. Each get and set forwards straight to the owner cast as
 * WebStyleFieldDefinitionWebBrowser, so the provider keeps no state and edits apply to the field
 * definition immediately.
 */
using System.ComponentModel;
using System.Security.Permissions;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.RuntimeBase.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider
{
	public class StyleFieldDefinitionWebBrowserPropertyGridProvider : StyleFieldDefinitionPropertyGridProviderGeneralPurposeBase
	{
		#region ------------------------ constructors ------------------------
		protected internal StyleFieldDefinitionWebBrowserPropertyGridProvider(WebStyleFieldDefinitionBase owner) : base(owner)
		{
		}
		#endregion

		#region ------------------------ special properties ------------------------
		/// <summary>
		/// gets the owner of this instance
		/// </summary>
		[Browsable(false)]
		protected WebStyleFieldDefinitionWebBrowser Owner
		{
			get
			{
				return (WebStyleFieldDefinitionWebBrowser)base.Owner;
			}
		}

		/// <summary>
		/// gets or sets the initial URL
		/// </summary>
		[LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_RawInitialUrl", typeof(StyleFieldResources))]
		[LocalizableCategory("Str_StyleFieldGridProvider_Category_Specific", typeof(StyleFieldResources))]
		public string RawInitialUrl
		{
			get
			{
				return Owner.RawInitialUrl;
			}
			set
			{
				// The raw URL string is stored as given; this provider does no parsing or
				// validation.
				Owner.RawInitialUrl = value;
			}
		}

		/// <summary>
		/// gets or sets whether online module events are sent
		/// </summary>
		[LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_SendOnlineModuleEvents", typeof(StyleFieldResources))]
		[LocalizableCategory("Str_StyleFieldGridProvider_Category_Specific", typeof(StyleFieldResources))]
		[DefaultValue(true)]
		public bool SendOnlineModuleEvents
		{
			// DefaultValue(true) only tells the grid that true is the unchanged value; it does not
			// set the owner's initial value.
			get
			{
				return Owner.SendOnlineModuleEvents;
			}
			set
			{
				Owner.SendOnlineModuleEvents = value;
			}
		}
		#endregion
	}
}
