/*
 * Marquee progress bar that uses the darker repository item and reports its own editor type name.
 */
using System.ComponentModel;
using SolsaRel.Skinning.CustomProgressBar.Normal;

namespace SolsaRel.Skinning.CustomProgressBar.DarkerMarquee
{
  public class MyDarkerMarqueeProgressBarControl : MyMarqueeProgressBarControl
  {
    static MyDarkerMarqueeProgressBarControl()
    {
      // The static constructor registers the repository item once, before the first instance is
      // built.
      RepositoryItemMyDarkerMarqueeProgressBar.Register();
    }

    public override string EditorTypeName
    {
      get { return "MyDarkerMarqueeProgressBarControl"; }
    }
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public new RepositoryItemMyDarkerMarqueeProgressBar Properties
    {
      // The 'as' cast yields null if the base holds any other repository item type.
      get { return base.Properties as RepositoryItemMyDarkerMarqueeProgressBar; }
    }
  }
}
