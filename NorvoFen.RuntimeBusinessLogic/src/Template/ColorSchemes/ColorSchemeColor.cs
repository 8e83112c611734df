/*
 * Holds one color that belongs to a color scheme, and can be duplicated through Clone. Clone
 * builds a new instance tied to the same scheme, then CopyFrom copies every field across. The name
 * can be set but has no getter.
 */
#region Using

using System;
using System.Drawing;

#endregion


namespace NorvoFen.RuntimeBusinessLogic.Template.ColorSchemes
{
    public class ColorSchemeColor : ICloneable
    {
        #region Members

        /// <summary>
        /// The owning scheme. Clone and CopyFrom pass this reference on, so a copy points at the
        /// same scheme object.
        /// </summary>
        private ColorScheme _colorScheme;
        private Color _color;
        private string _name;

        #endregion


        #region Constructors
        public ColorSchemeColor(ColorScheme colorScheme)
        {
            _colorScheme = colorScheme;
        }

        #endregion

        #region Private
        /// <summary>
        /// Copies all three fields, so the copy's name and color match the source. Color is a
        /// struct and is copied by value.
        /// </summary>
        private void CopyFrom(ColorSchemeColor source)
        {
            _colorScheme = source._colorScheme;
            _color = source._color;
            _name = source._name;
        }

        #endregion

        #region Public Properties

        public Color Color
        {
            get { return _color; }
            set { _color = value; }
        }

        public string Name
        {
            set { _name = value; }
        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            // The constructor sets the scheme first, and CopyFrom then overwrites it with the same
            // reference.
            ColorSchemeColor result = new ColorSchemeColor(_colorScheme);

            result.CopyFrom(this);

            return result;
        }

        #endregion
    }
}
