using System.Drawing;
using System.Linq;
using SolsaRel.Specialized.Gradient.GradientSelection.Configuration;
using SolsaRel.Specialized.Gradient.GradientSelection.Frontend;
using NorvoFen.Tests.SolsaRel;
using Xunit;

namespace NorvoFen.Tests.SolsaRelSpecialized
{
    [Collection(UiThread.Collection)]
    public class GradientSelectionTests
    {
        [Fact]
        public void DraggingAStopMarkMovesItAndDoubleClickOnTheStripAddsOne()
        {
            var control = new GradientSelectionControl { Width = 216 };
            Host.Show(control, new Size(240, 100), form =>
            {
                control.AddStopMarks(
                    new GradientStopMark { Color = Color.Red, PercentagePosition = 25 },
                    new GradientStopMark { Color = Color.Blue, PercentagePosition = 50 });

                // The bar spans 200 pixels after half a mark on each side: 25 % is at x 58.
                Host.Mouse(control, "OnMouseDown", 58, 40);
                Host.Mouse(control, "OnMouseMove", 108, 40);
                Host.Mouse(control, "OnMouseMove", 158, 40);
                Host.Mouse(control, "OnMouseUp", 158, 40);

                var marks = control.GetStopMarks();
                Assert.Equal(new[] { Color.Blue, Color.Red }, marks.Select(m => m.Color).ToArray());
                Assert.Equal(75f, marks[1].PercentagePosition, 1);

                Host.Mouse(control, "OnMouseDoubleClick", 28, 40);
                marks = control.GetStopMarks();
                Assert.Equal(3, control.ElementCount);
                Assert.Equal(Color.Black, marks[0].Color);
                Assert.Equal(10f, marks[0].PercentagePosition, 1);
            });

            // A double click on the strip of a control that has no marks yet adds the first one.
            var fresh = new GradientSelectionControl { Width = 216 };
            Host.Show(fresh, new Size(240, 100), form =>
            {
                Host.Mouse(fresh, "OnMouseDoubleClick", 28, 40);
                Assert.Equal(1, fresh.ElementCount);
            });
        }
    }
}
