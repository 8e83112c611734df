/*
 * Puts an image-select style field definition into the single-line property grid. It adds a
 * large-preview flag stored on the owner and overrides the inherited height settings so they
 * appear in the layout category. Those overrides only pass through to the base, so they change how
 * the settings are shown, not where they are stored.
 */
using System.ComponentModel;
using Ralvenor.VoyagerLibrary.Tools;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Impls;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Base;
using NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Core;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitionsGridProvider.Impls
{
    public class StyleFieldDefinitionPropertyGridProviderImageSelect : StyleFieldDefinitionPropertyGridProviderBaseSingleLine
    {
        protected internal StyleFieldDefinitionPropertyGridProviderImageSelect(WebStyleFieldDefinitionBase owner) : base(owner)
        {
        }

        /// <summary>
        /// Shadows the base Owner as the image-select type so LargePreviewImage reaches it. Another
        /// owner type makes the cast throw InvalidCastException.
        /// </summary>
        [Browsable(false)]
        private WebStyleFieldDefinitionImageSelect Owner
        {
            get
            {
                return (WebStyleFieldDefinitionImageSelect)base.Owner;
            }
        }

        /// <summary>
        /// DefaultValue(false) marks false as the default for bold display and Reset but never
        /// assigns it.
        /// </summary>
        [LocalizableCategory("Category_Standard", typeof(StyleFieldResources))]
        [LocalizableDisplayName("DisplayName_LargePreviewImage", typeof(StyleFieldResources))]
        [DefaultValue(false)]
        [TypeConverter(typeof(BooleanLocalizedConverter))]
        public bool LargePreviewImage
        {
            get { return Owner.LargePreviewImage; }
            set { Owner.LargePreviewImage = value; }
        }

        /// <summary>
        /// The override only attaches grid attributes, and get and set go straight to the base. The
        /// 1d literal makes the default a double. An int 1 would not equal the double 1.0 in the
        /// grid's comparison, so the value would always look changed.
        /// </summary>
        [LocalizableCategory("Category_Layout", typeof(StyleFieldResources))]
        [LocalizableDisplayName("DisplayName_Height", typeof(StyleFieldResources))]
        [DefaultValue(1d)]
        [Browsable(true)]
        public override double Height
        {
            get { return base.Height; }
            set { base.Height = value; }
        }

        /// <summary>
        /// Together with Height this makes a height of 1 with HeightType.Zeilen the pair the grid
        /// treats as default. Browsable(true) shows it even though the stored value still lives in
        /// the base.
        /// </summary>
        [LocalizableCategory("Category_Layout", typeof(StyleFieldResources))]
        [LocalizableDisplayName("DisplayName_LayoutHeightType", typeof(StyleFieldResources))]
        [DefaultValue(HeightType.Zeilen)]
        [Browsable(true)]
        public override HeightType LayoutHeightType
        {
            get { return base.LayoutHeightType; }
            set { base.LayoutHeightType = value; }
        }
    }
}
