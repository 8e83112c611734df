using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SolsaRel.Specialized.NewArticle.Infos;
using SolsaRel.Specialized.NewArticle.SelectGallery;
using NorvoFen.Tests.SolsaRel;
using Xunit;

namespace NorvoFen.Tests.SolsaRelSpecialized
{
    [Collection(UiThread.Collection)]
    public class ArticleSelectGalleryTests
    {
        [Fact]
        public void ArticleKindsComeInTheirOrderAndTheArrowKeysMoveTheOneSelection()
        {
            var text = new BaseItemInfo { Text = "Text", OrderPosition = 2 };
            var heading = new BaseItemInfo { Text = "Überschrift", OrderPosition = 1 };
            var gallery = new BaseItemInfo { Text = "Galerie", OrderPosition = 1 };
            var changes = 0;

            UiThread.Run(() =>
            {
                using (var form = new Form { ClientSize = new Size(600, 400) })
                {
                    var control = new MyArticleSelectGalleryControl { Dock = DockStyle.Fill };
                    control.SelectedIndexchanged += (s, e) => changes++;
                    form.Controls.Add(control);
                    form.Show();
                    control.AddArticles(
                        new BaseCategoryInfo { Text = "Bilder", OrderPosition = 2, Items = new[] { gallery } },
                        new BaseCategoryInfo { Text = "Texte", OrderPosition = 1, Items = new[] { text, heading } });
                    Application.DoEvents();

                    Assert.Equal(new[] { "TEXTE", "BILDER" }, control.Gallery.Groups.Cast<DevExpress.XtraBars.Ribbon.GalleryItemGroup>().Select(g => g.Caption));
                    Assert.Same(heading, control.GetSelectedItem());

                    Host.Call(control, "OnKeyDown", new KeyEventArgs(Keys.Right));
                    Assert.Same(text, control.GetSelectedItem());
                    Host.Call(control, "OnKeyDown", new KeyEventArgs(Keys.Right));
                    Assert.Same(gallery, control.GetSelectedItem());
                    Assert.Single(control.Gallery.GetCheckedItems());
                    Assert.True(changes >= 2);
                }
            });
        }
    }
}
