/*
 * Paints a drop-down button whose foreground and focus-rectangle colours come from the owning
 * button instead of the skin. Both overrides read the state from the owner's view info and ask the
 * owner for the colour that matches it. As a result, the colours follow the state DevExpress
 * computed for the whole control rather than the state passed in for the button part.
 */
using System.Drawing;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Repository;

namespace SolsaRel.Skinning.CustomDropDownButton.Flexible
{
    public class MyFlexibleColorAndSkinDropDownButtonPainter : DropDownButtonPainter
    {
        private readonly MyFlexibleColorAndSkinDropDownButton _owner;

        /// <summary>
        /// Konstruktor.
        /// </summary>
        /// <param name="getPainter"></param>
        /// <param name="owner">Owner-Referenz</param>
        public MyFlexibleColorAndSkinDropDownButtonPainter(EditorButtonPainter getPainter,
                                                           MyFlexibleColorAndSkinDropDownButton owner)
            : base(getPainter)
        {
            _owner = owner;
        }

        /// <summary>
        /// Kein Skinning, deshalb wollen wir die Vordergrundfarbe selbst kontrollieren.
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        protected override Color GetForeColor(DevExpress.XtraEditors.Drawing.EditorButtonObjectInfoArgs e)
        {
            // merken wir uns, wie der Zustand von DevExpress  interpretiert wurde
            DevExpress.Utils.Drawing.ObjectState state = _owner.GetViewInfo().State;

            // The state carried in e is not used, so differing states of individual button parts
            // do not change the foreground colour.
            return _owner.GetForeColor(state);
        }


        protected override void DrawFocusRect(DevExpress.XtraEditors.Drawing.EditorButtonObjectInfoArgs e,
                                              Rectangle rect)
        {
            if (_owner.WantDrawFocusRectangle)
            {
                DevExpress.Utils.Drawing.ObjectState currentState = 
                    (_owner == null) 
                        ? e.State
                        : _owner.GetViewInfo().State;

                // Rechteck skalieren
                rect.Offset(-1, 1);
                // The offset moves the rectangle 1 pixel left and 1 pixel down. The height shrinks
                // by 2, and subtracting -2 from the width widens it by 2. For example, 100x20 at
                // (0,0) becomes 102x18 at (-1,1).
                rect.Height -= 2;
                rect.Width -= -2;

                // Farbe holen
                Color focusRectangleColor = _owner.GetFocusRectangleColor(currentState);

                // Ausgeben
                e.Paint.DrawFocusRectangle(e.Graphics, rect, focusRectangleColor, Color.Empty);
                // Returning here skips the base focus drawing, so the default rectangle is not
                // painted over the custom one.
                return;
            }

            // kein Designer, Basis-Methode aufrufen!
            if (_owner == null)
            {
                base.DrawFocusRect(e, rect);
            }
        }
    }
}
