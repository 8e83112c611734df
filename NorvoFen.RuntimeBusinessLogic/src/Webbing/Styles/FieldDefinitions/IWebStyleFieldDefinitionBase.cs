using System.Drawing;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Styles.FieldDefinitions
{
    /// <summary>
    /// Read-only values used when annotating HTML with the surrounding text style.
    /// </summary>
    public interface IHtmlAnnotationEnvironment
    {
        string FontFace { get; }
        /// <summary>
        /// The size is in points, not pixels.
        /// </summary>
        float FontSizeInPt { get; }
        Color TextColor { get; }
        /// <summary>
        /// Separate from TextColor so that links can be shown in their own color.
        /// </summary>
        Color LinkColor { get; }
    }

    /// <summary>
    /// defines the web style editing field data push mechanism.
    /// </summary>
    public interface IWebStyleFieldDefinitionBase
    {
        /// <summary>
        /// Specifies the field's height for HTML fields, if applicable; the control has to
        /// set an initial height according to this value in pixel.
        /// </summary>
        double InitialHeight { get; set; }
        /// <summary>
        /// Gets the field's height. The actually value change is specified by the assigned
        /// <see cref="IWebStyleFieldDefinitionBase.TreatAsSingleLine"/> and corresponding
        /// flag.
        /// </summary>
        double Height { get; }
        /// <summary>
        /// If true, the field has a label.
        /// </summary>
        bool HasLabel { get; }
        /// <summary>
        /// If true, the field is not build for the GUI designer, but for special forms
        /// as the web item dialogs.
        /// </summary>
        /// <remarks>
        /// The field will be invisible in the GUI designer, but it do not affect
        /// functionality, an use is up to extend forms as webitem dialog form.
        /// 
        /// Check this instead <see cref="IWebStyleFieldDefinitionBase.IsInvisible"/>
        /// </remarks>
        bool IsForGuiOnly { get; }
        /// <summary>
        /// Sets (only) the initial value.
        /// </summary>
        bool HideLabel { get; set; }
        /// <summary>
        /// If TRUE, no new line is generated after the item is draw. You can check this
        /// with <see cref="IWebStyleFieldDefinitionBase.Width"/>, as this is not -1 then.
        /// </summary>
        bool OccupyLabelSpace { get; set; }
        /// <summary>
        /// If true, the field has line-height-height instead of height property.
        /// </summary>
        bool TreatAsSingleLine { get; set; }
        /// <summary>
        /// Sets field height as an pixel value; not changed per events!
        /// </summary>
        bool TreatHeightAsPixel { get; set; }
        /// <summary>
        /// The field's name intelligent; was designed for settings form only as of now.
        /// </summary>
        string NameIntelligent { get; }
        /// <summary>
        /// Gets or sets the field width. This is not for initialization, but for the push
        /// functionality of this class only.
        /// </summary>
        double Width { get; set; }
        /// <summary>
        /// TRUE if field is non visual (<see cref="StyleFieldNonVisual"/>)
        /// </summary>
        bool IsNonVisual { get; }
        /// <summary>
        /// Gets the label content (usually name + colon).
        /// </summary>
        string Label { get; }
        /// <summary>
        /// Specifies the input type of the field. We need it for easier processing
        /// the single input fields to the corresponding GUI. See
        /// <see cref="StyleFieldType"/> for details.
        /// </summary>
        StyleFieldType FieldType { get; }
        /// <summary>
        /// If true, the field is invisible in the GUI elements. The element is still
        /// in use and will be shown in corresponding forms i.e. web item edit dialogs.
        /// </summary>
        /// <remarks>
        /// The field will be invisible in the GUI designer, but it do not affect
        /// functionality, an use is up to extend forms as webitem dialog form.
        /// 
        /// Use this instead <see cref="IWebStyleFieldDefinitionBase.IsForGuiOnly"/>
        /// </remarks>
        bool IsInvisible { get; set; }
    }
}
