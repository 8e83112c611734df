using System.Drawing;
using System.Windows.Forms;
using SolsaRel.Specialized.ImageEditor.ImageSelectionNew.Configuration;
using SolsaRel.Specialized.ImageEditor.ImageSelectionNew.Frontend;
using NorvoFen.Tests.SolsaRel;
using Xunit;

namespace NorvoFen.Tests.SolsaRelSpecialized
{
    [Collection(UiThread.Collection)]
    public class ImageSelectionStripTests
    {
        [Fact]
        public void AnImageAddedToTheEmptyStripIsShownAndSelected()
        {
            UiThread.Run(() =>
            {
                // Made after the skin start-up: the strip makes its inner control in its constructor.
                var strip = new CombinedTopSelectionSelectionControl { Dock = DockStyle.Top };
                using (var form = new Form { ClientSize = new Size(420, 140) })
                {
                    form.Controls.Add(strip);
                    form.Show();
                    Application.DoEvents();

                    var image = new BaseImageSelectionInfo { Tag = "one", ThumbnailImage = new Bitmap(60, 45) };
                    strip.AddItem(image);

                    Assert.Equal(new[] { image }, strip.GetItems());
                    Assert.Same(image, strip.GetSelectedHeaderItem());

                    strip.RemoveSelection();
                    Assert.Null(strip.GetSelectedHeaderItem());
                }
            });
        }
    }
}
