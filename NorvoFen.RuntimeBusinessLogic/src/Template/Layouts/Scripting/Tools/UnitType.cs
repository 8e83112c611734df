using System.Drawing;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts.Scripting.Tools
{
    /// <summary>
    /// UnitType
    /// </summary>
    public enum UnitType
    {
        /// <summary>
        /// None (unitless)
        /// </summary>
        None = 1,
        /// <summary>
        /// Pixel
        /// </summary>
        Pixel,
        /// <summary>
        /// Point
        /// </summary>
        Point,
        /// <summary>
        /// Pica
        /// </summary>
        Pica,
        /// <summary>
        /// Inch
        /// </summary>
        Inch,
        /// <summary>
        /// Millimetres
        /// </summary>
        Mm,
        /// <summary>
        /// Centimeters
        /// </summary>
        Cm,
        /// <summary>
        /// Percentage
        /// </summary>
        Percentage,
        /// <summary>
        /// Em
        /// </summary>
        Em,
        /// <summary>
        /// Ex
        /// </summary>
        Ex,
        /// <summary>
        /// Deg
        /// </summary>
        Deg,
    }
}
