/*
 * A plain list of ColorScheme objects that adds no members beyond List<ColorScheme>.
 */
using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Template.ColorSchemes;

namespace NorvoFen.RuntimeBusinessLogic.Code.Template.ColorSchemes
{
    public class ColorSchemeCollection : List<ColorScheme>
    {
        public ColorSchemeCollection()
            : base()
        {
        }
    }
}
