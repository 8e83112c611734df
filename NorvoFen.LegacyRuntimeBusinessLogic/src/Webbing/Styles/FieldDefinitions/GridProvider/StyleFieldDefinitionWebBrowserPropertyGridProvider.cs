/*
 * Adapter that exposes a web-browser style field definition in a property grid with localized
 * categories and display names. A hidden typed `Owner` casts the base owner, and each property
 * reads and writes through it, so edits go straight to the definition.
 */
using System.ComponentModel;
using NorvoFen.LegacyRuntimeBase.Localization;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider
{
	//+V12
	public class StyleFieldDefinitionWebBrowserPropertyGridProvider : StyleFieldDefinitionPropertyGridProviderGeneralPurposeBase
	{
		#region Constructor

		/// <summary>
		/// Only code in this assembly or in derived classes can create this adapter; its owner must
		/// be a web-browser definition, or property access fails on the cast.
		/// </summary>
		protected internal StyleFieldDefinitionWebBrowserPropertyGridProvider(WebStyleFieldDefinitionBase owner) : base(owner) { }

		#endregion

		[Browsable(false)]
		protected WebStyleFieldDefinitionWebBrowser Owner
		{
			get { return (WebStyleFieldDefinitionWebBrowser)base.Owner; }
		}

		/// <summary>
		/// Passes the raw initial address through unchanged. With no DefaultValue, the grid has no
		/// default to reset it to.
		/// </summary>
		[LocalizableCategory("Str_StyleFieldGridProvider_Category_Specific", typeof(StyleFieldResources))]
		[LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_RawInitialUrl", typeof(StyleFieldResources))]
		public string RawInitialUrl
		{
			get { return Owner.RawInitialUrl; }
			set { Owner.RawInitialUrl = value; }
		}

		/// <summary>
		/// The default of true only marks the unchanged value for the grid and what Reset restores.
		/// </summary>
		[LocalizableCategory("Str_StyleFieldGridProvider_Category_Specific", typeof(StyleFieldResources))]
		[LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_SendOnlineModuleEvents", typeof(StyleFieldResources))]
		[DefaultValue(true)]
		public bool SendOnlineModuleEvents
		{
			get { return Owner.SendOnlineModuleEvents; }
			set { Owner.SendOnlineModuleEvents = value; }
		}
	}
}
