/*
 * Breadcrumb editor view info that, outside design mode, replaces the default border painter with
 * one driven by a border skin provider and uses a custom button painter. The border change applies
 * only when a provider was passed in and its border skin info is not empty.
 */
using DevExpress.Skins;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors.Repository;
using SolsaRel.Skinning.CustomTextEdit.BorderSkinning;
using DevExpress.XtraEditors.Drawing;
using SolsaRel.Skinning.CustomButtonEdit;

namespace SolsaRel.Skinning.CustomBreadCrumbEdit
{
  public class MyBreadCrumbEditViewInfo : DevExpress.XtraEditors.ViewInfo.BreadCrumbEditViewInfo
  {
    private readonly IMyBorderSkinInfoProvider _skinInfoProvider;

    public MyBreadCrumbEditViewInfo(RepositoryItem item, IMyBorderSkinInfoProvider skinInfoProvider)
      : base(item)
    {
      _skinInfoProvider = skinInfoProvider;
    }

    public MyBreadCrumbEditViewInfo(RepositoryItem item)
      : base(item)
    {
    }

    // Skin inkl. Border

    protected override BorderPainter GetDefaultSkinBorderPainter(ISkinProvider provider)
    {
      // The one-argument constructor leaves the provider null, so those editors always get the
      // default border.
      if (DesignModeHelper.IsDesignMode || _skinInfoProvider == null || _skinInfoProvider.BorderSkinInfo.IsEmpty())
      {
        // default
        return base.GetDefaultSkinBorderPainter(provider);
      }

      // use params
      return new MySkinTextBorderPainter(provider, _skinInfoProvider);
    }

    // Button

    protected override EditorButtonPainter CreateButtonPainter()
    {
      if (DesignModeHelper.IsDesignMode)
      {
        return base.CreateButtonPainter(); // default
      }
      else
      {
        // Built from the active look and feel, so the buttons follow the current skin.
        return new MyButtonEditSkinEditorButtonPainter(this.LookAndFeel.ActiveLookAndFeel);
      }
    }
  }
}
