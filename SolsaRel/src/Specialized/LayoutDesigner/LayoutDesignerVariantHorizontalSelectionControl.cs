/*
 * Variant selection control whose background comes from the skin's wizard header background color
 * instead of the base class's value.
 */
using System.ComponentModel;
using System.Drawing;
using SolsaRel.Skinning;
using SolsaRel.Specialized.LayoutDesigner.VariantSelectionBase;

namespace SolsaRel.Specialized.LayoutDesigner
{
    public class LayoutDesignerVariantHorizontalSelectionControl : NewWebsiteVariantHorizontalSelectionControl
    {
        /// <summary>
        /// Hidden so the designer neither shows nor serializes a value that is always computed from
        /// the skin.
        /// </summary>
        [Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        EditorBrowsable(EditorBrowsableState.Never)]
        protected override Color MyBackgroundColor
        {
            get { return SkinHelper.NewWebsiteWizardHeaderBackgroundColor; }
        }
    }
}
