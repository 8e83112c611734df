/*
 * Exposes a picture box field definition to a property grid. SizeMode and ImageFileName pass
 * straight through to the typed owner. Eight inherited settings are overridden only to hide them
 * from the grid. The class is sealed and its constructor internal, so only its own assembly can
 * create it and nothing can extend it. No state is held here.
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
    public sealed class StyleFieldDefinitionPropertyGridProviderPictureBox : StyleFieldDefinitionPropertyGridProviderBaseSingleLine
    {
        /// <summary>
        /// Casts base.Owner on each access, so an owner that is not a
        /// WebStyleFieldDefinitionPictureBox is accepted by the constructor and only throws
        /// InvalidCastException here.
        /// </summary>
        [Browsable(false)]
        private WebStyleFieldDefinitionPictureBox Owner => (WebStyleFieldDefinitionPictureBox) base.Owner;

        internal StyleFieldDefinitionPropertyGridProviderPictureBox(WebStyleFieldDefinitionBase owner)
            : base(owner)
        {
        }

        #region SizeMode Property

        /// <summary>
        /// DefaultValue("autosize") is grid metadata only: other values show in bold and Reset
        /// restores it, but it does not set Owner.SizeMode, and the string passes through
        /// unchecked.
        /// </summary>
        [LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
        [LocalizableDisplayName("DisplayName_SizeMode", typeof(StyleFieldResources))]
        [DefaultValue("autosize")]
        public string SizeMode
        {
            get { return Owner.SizeMode; }
            set { Owner.SizeMode = value; }
        }

        #endregion

        #region ImageFileName Property

        /// <summary>
        /// An empty string is what the grid treats as the default; the file name reaches the owner
        /// exactly as entered.
        /// </summary>
        [LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
        [LocalizableDisplayName("DisplayName_ImageFileName", typeof(StyleFieldResources))]
        [DefaultValue("")]
        public string ImageFileName
        {
            get { return Owner.ImageFileName; }
            set { Owner.ImageFileName = value; }
        }

        #endregion

        #region unsupported

        /// <summary>
        /// This and the hidden overrides below only forward get and set to the base, so existing
        /// values are kept and stay readable from code.
        /// </summary>
        [Browsable(false)]
        public override bool IncludeInSearchIndex
        {
            get { return base.IncludeInSearchIndex; }
            set { base.IncludeInSearchIndex = value; }
        }

        [Browsable(false)]
        public override bool IsRequired
        {
            get { return base.IsRequired; }
            set { base.IsRequired = value; }
        }

        [Browsable(false)]
        public override bool IsRequiredOnlyWhenHeadlineIsEmpty
        {
            get { return base.IsRequiredOnlyWhenHeadlineIsEmpty; }
            set { base.IsRequiredOnlyWhenHeadlineIsEmpty = value; }
        }

        [Browsable(false)]
        public override string DefaultValue
        {
            get { return base.DefaultValue; }
            set { base.DefaultValue = value; }
        }

        [Browsable(false)]
        public override string ValidationExpression
        {
            get { return base.ValidationExpression; }
            set { base.ValidationExpression = value; }
        }

        [Browsable(false)]
        public override string ValidationFlags
        {
            get { return base.ValidationFlags; }
            set { base.ValidationFlags = value; }
        }

        [Browsable(false)]
        public override string ValidationHelpText
        {
            get { return base.ValidationHelpText; }
            set { base.ValidationHelpText = value; }
        }

        [Browsable(false)]
        public override bool AllowReset
        {
            get { return base.AllowReset; }
            set { base.AllowReset = value; }
        }

        #endregion
    }
}
