/*
 * Repository item for a darker marquee progress bar, registered with the editor registry under its
 * own editor name. The static constructor registers it before the type is first used. Outside
 * design mode it creates MyDarkerMarqueeProgressBarEditViewInfo instead of the standard view info.
 */
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

namespace SolsaRel.Skinning.CustomProgressBar.DarkerMarquee
{
  [UserRepositoryItem("Register")]
  public class RepositoryItemMyDarkerMarqueeProgressBar : RepositoryItemMarqueeProgressBar
  {
    internal new const string EditorName = "MyDarkerMarqueeProgressBarControl";

    public override BaseEditViewInfo CreateViewInfo()
    {
      if (DesignModeHelper.IsDesignMode)
      {
        return base.CreateViewInfo();
      }
      return new MyDarkerMarqueeProgressBarEditViewInfo(this);
    }

    static RepositoryItemMyDarkerMarqueeProgressBar()
    {
      Register();
    }

    public static void Register()
    {
      // Maps the editor name to the control type, this repository item, the standard marquee view
      // info and a single shared painter instance.
      EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo(EditorName,
        typeof(Normal.MyMarqueeProgressBarControl),
        typeof(RepositoryItemMyDarkerMarqueeProgressBar),
        typeof(MarqueeProgressBarViewInfo),
        new MyDarkerMarqueeProgressBarPainter(), true, null));
    }

    public override string EditorTypeName
    {
      get
      {
        return EditorName;
      }
    }
  }
}
