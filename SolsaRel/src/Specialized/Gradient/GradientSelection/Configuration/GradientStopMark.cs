/*
 * Stores a gradient stop's colour, position and free-form tag. Setting the position clamps it to
 * 0–100, so 150 becomes 100 and -5 becomes 0.
 */
using System;
using System.Drawing;

namespace SolsaRel.Specialized.Gradient.GradientSelection.Configuration
{
    public sealed class GradientStopMark
    {
        private float _percentagePosition;

        public Color Color { get; set; }

        public float PercentagePosition
        {
            get { return _percentagePosition; }
            set 
            {
                _percentagePosition = Math.Max(0, Math.Min(100, value));
            }
        }

        public object Tag { get; set; }

    }
}
