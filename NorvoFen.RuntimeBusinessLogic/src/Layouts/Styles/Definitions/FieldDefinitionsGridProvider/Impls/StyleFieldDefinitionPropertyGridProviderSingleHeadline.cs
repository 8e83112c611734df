/*
 * Exposes a single headline field definition to a property grid. Default alignment, colour and
 * level are read from and written to the typed owner. Only AllowReset is hidden, so unlike the
 * link label and picture box providers this one keeps the inherited required, validation and
 * search settings visible.
 */
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Core;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls
{
    public class StyleFieldDefinitionPropertyGridProviderSingleHeadline : StyleFieldDefinitionPropertyGridProviderBaseSingleLine
    {
        /// <summary>
        /// Cast again on every use; the constructor does not check the owner's type, so a wrong
        /// owner throws InvalidCastException here.
        /// </summary>
        [Browsable(false)]
        private WebStyleFieldDefinitionSingleHeadline Owner => (WebStyleFieldDefinitionSingleHeadline) base.Owner;

        protected internal StyleFieldDefinitionPropertyGridProviderSingleHeadline(WebStyleFieldDefinitionBase owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Alignment and colour are plain strings handed to the owner unchanged; this class does
        /// not check them against any set of values.
        /// </summary>
        [LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
        [LocalizableDisplayName("DisplayName_DefaultAlign", typeof(StyleFieldResources))]
        [DefaultValue(true)]
        public string DefaultAlign
        {
            get { return Owner.DefaultAlign; }
            set { Owner.DefaultAlign = value; }
        }

        [LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
        [LocalizableDisplayName("DisplayName_DefaultColor", typeof(StyleFieldResources))]
        [DefaultValue(true)]
        public string DefaultColor
        {
            get { return Owner.DefaultColor; }
            set { Owner.DefaultColor = value; }
        }

        /// <summary>
        /// The level is an int passed through with no range check here, so zero or a negative
        /// number reaches the owner as entered.
        /// </summary>
        [LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
        [LocalizableDisplayName("DisplayName_DefaultLevel", typeof(StyleFieldResources))]
        [DefaultValue(true)]
        public int DefaultLevel
        {
            get { return Owner.DefaultLevel; }
            set { Owner.DefaultLevel = value; }
        }

        [Browsable(false)]
        public override bool AllowReset
        {
            get { return base.AllowReset; }
            set { base.AllowReset = value; }
        }
    }
}
