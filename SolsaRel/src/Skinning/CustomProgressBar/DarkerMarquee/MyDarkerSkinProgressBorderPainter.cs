/*
 * Border painter that reads the progress border from the darker skin elements instead of the
 * standard ones.
 */
using DevExpress.Skins;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Drawing;

namespace SolsaRel.Skinning.CustomProgressBar.DarkerMarquee
{
  public class MyDarkerSkinProgressBorderPainter : SkinProgressBorderPainter
  {
    public MyDarkerSkinProgressBorderPainter(ISkinProvider provider, bool horz) : base(provider, horz)
    {
    }

    protected override SkinElementInfo CreateInfo(ObjectInfoArgs e)
    {
      // The element name is "RalvenorDarker" plus the standard border name, horizontal or vertical
      // as IsHorz picks.
      return new SkinElementInfo(EditorsSkins.GetSkin(Provider)[IsHorz ? "RalvenorDarker" + EditorsSkins.SkinProgressBorder : "RalvenorDarker" + EditorsSkins.SkinProgressBorderVert]);
    }
  }
}
