/*
 * A named color that belongs to a color scheme. Clone builds a new instance for the same scheme
 * and copies the fields through CopyFrom. The copy shares the scheme reference, while its color
 * and name can then be changed on their own.
 */
using System.Drawing;

namespace NorvoFen.RuntimeBusinessLogic.Code.Template.ColorSchemes {

    public class ColorSchemeColor : System.ICloneable {

        private ColorScheme _colorScheme;
        private Color _color;
        private string _name;

        public ColorSchemeColor(ColorScheme colorScheme) {
            _colorScheme = colorScheme;
        }

        /// <summary>
        /// Copies all three fields, including the owning scheme, so the target now points to the
        /// source's scheme.
        /// </summary>
        public void CopyFrom(ColorSchemeColor source) {
            _colorScheme = source._colorScheme;
            _color = source._color;
            _name = source._name;
        }

        public ColorScheme ColorScheme {
            get { return _colorScheme; }
        }

        public Color Color {
            get { return _color; }
            set { _color = value; }
        }

        public string Name {
            get { return _name; }
            set { _name = value; }
        }

        public object Clone() {
            ColorSchemeColor cl = new ColorSchemeColor(_colorScheme);
            cl.CopyFrom(this);
            return cl;
        }
    }
}
