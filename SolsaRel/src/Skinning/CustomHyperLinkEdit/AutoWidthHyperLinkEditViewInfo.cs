/*
 * Provides a DevExpress hyperlink editor variant. Outside design mode, its view info uses a custom
 * skin button painter and a fixed horizontal image indent. The repository item chooses that view
 * info at runtime and keeps the stock one in the designer. Register adds the editor, its
 * repository item, view info and painter to the default registration list under one editor name.
 */
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors;
using System.Drawing;
using DevExpress.XtraEditors.Drawing;
using DevExpress.Utils.Drawing;
using DevExpress.Utils;
using DevExpress.Skins;

namespace SolsaRel.Skinning.CustomHyperLinkEdit {
  public class AutoWidthHyperLinkEditViewInfo : HyperLinkEditViewInfo {

    internal const int MyTextSideIndent = 0;

    public AutoWidthHyperLinkEditViewInfo(RepositoryItem item) : base(item) { }

    public override int HorzImageIndent {
      get {
        // Fixed at 4 pixels for every skin, replacing whatever the base class computes.
        return 4;
      }
    }

    protected override EditorButtonPainter CreateButtonPainter() {
      // The stock painter is kept only under the designer; at runtime the custom painter is built
      // with a null argument.
      if (DesignModeHelper.IsDesignMode) {
        var buttonPainterReturn = base.CreateButtonPainter();
        return buttonPainterReturn;
      }

      return new AutoWidthHyperLinkEditSkinEditorButtonPainter(null);
    }

    public override int VertImageIndent {
      get {
        return base.VertImageIndent;
      }
    }

    protected override Rectangle CalcMaskBoxRect(Rectangle content, ref Rectangle rect) {
      Point pointZero = content.Location;
      content.Location = new Point(pointZero.X, content.Location.Y);
      content.Width = content.Width;
      return base.CalcMaskBoxRect(content, ref rect);
    }

    public override ObjectPainter GetButtonPainter(EditorButtonObjectInfoArgs e) {
      ObjectPainter b = base.GetButtonPainter(e);
      return b;
    }
  }

  [UserRepositoryItem("Register")]
  public class RepositoryItemAutoWidthHyperLinkEdit : RepositoryItemHyperLinkEdit {
    internal const string EditorName = "AutoWidthHyperLinkEdit";

    public override BaseEditViewInfo CreateViewInfo() {
      if (DesignModeHelper.IsDesignMode) {
        return base.CreateViewInfo();
      }

      return new AutoWidthHyperLinkEditViewInfo(this);

    }

    public static void Register() {
      // This must run before the editor name is looked up through the default registry.
      EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo(EditorName, typeof(AutoWidthHyperLinkEdit), typeof(RepositoryItemAutoWidthHyperLinkEdit), typeof(AutoWidthHyperLinkEditViewInfo), new HyperLinkEditPainter(), true));
    }

    /// <summary>
    /// Returns the same name that Register uses, which ties this item to its registry entry.
    /// </summary>
    public override string EditorTypeName {
      get { return EditorName; }
    }
  }
}
