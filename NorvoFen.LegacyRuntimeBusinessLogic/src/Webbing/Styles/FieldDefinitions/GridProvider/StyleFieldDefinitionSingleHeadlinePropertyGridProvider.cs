/*
 * Exposes a single-headline field definition's default alignment and default level as properties
 * that a property grid can show under a localized category and display name. Every get and set
 * goes straight through to the owning definition, so the provider holds no state of its own.
 */
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.LegacyRuntimeBase.Localization;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Styles.FieldDefinitions.GridProvider
{
    public class StyleFieldDefinitionSingleHeadlinePropertyGridProvider : StyleFieldDefinitionPropertyGridProviderGeneralPurposeBase
    {
        protected internal StyleFieldDefinitionSingleHeadlinePropertyGridProvider(WebStyleFieldDefinitionBase owner) : base(owner)
        {
        }

        /// <summary>
        /// The cast happens on each access, so an owner that is not a
        /// WebStyleFieldDefinitionSingleHeadline throws InvalidCastException when a property is
        /// read or written, not when the provider is built.
        /// </summary>
        [Browsable(false)]
        protected WebStyleFieldDefinitionSingleHeadline Owner => (WebStyleFieldDefinitionSingleHeadline)base.Owner;

        [DefaultValue(true)]
        [LocalizableCategory("Str_StyleFieldGridProvider_Category_Specific", typeof(StyleFieldResources))]
        [LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_DefaultAlign", typeof(StyleFieldResources))]
        public string DefaultAlign
        {
            get { return Owner.DefaultAlign; }
            set { Owner.DefaultAlign = value; }
        }

        [LocalizableDisplayName("Str_StyleFieldGridProvider_DisplayName_DefaultLevel", typeof(StyleFieldResources))]
        [LocalizableCategory("Str_StyleFieldGridProvider_Category_Specific", typeof(StyleFieldResources))]
        [DefaultValue(true)]
        public int DefaultLevel
        {
            get { return Owner.DefaultLevel; }
            set { Owner.DefaultLevel = value; }
        }
    }
}
