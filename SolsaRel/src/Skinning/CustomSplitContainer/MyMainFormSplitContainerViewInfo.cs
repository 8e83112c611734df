/*
 * View info for the main-window split container that swaps the base splitter for a
 * MyMainFormSplitContainerSplitter and sizes the splitter through it. The constructor must install
 * the replacement before GetSplitterSize runs, because that method casts Splitter to the custom
 * type.
 */
using System.Drawing;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.TextEditController;
using DevExpress.Skins;
using DevExpress.XtraEditors.Repository;
using DevExpress.Utils;
using DevExpress.XtraEditors.ViewInfo;
using SolsaRel.Skinning.CustomTextEdit;
using SolsaRel.General;
using DevExpress.Utils.Controls;
namespace SolsaRel.Skinning.CustomSplitContainer
{
    public class MyMainFormSplitContainerViewInfo : SplitContainerViewInfo
    {
        public MyMainFormSplitContainerViewInfo(SplitContainerControl container)
            : base(container)
        {
            // Writes the base class field named splitter through ReflectionHelpers, so that
            // Splitter returns the custom splitter.
            ReflectionHelpers.SetField<SplitContainerSplitter>(this, "splitter", new MyMainFormSplitContainerSplitter(this.Container));
        }

        protected override int GetSplitterSize()
        {
            // Takes a temporary Graphics for measuring. The finally block pairs it with
            // ReleaseGraphics even if the cast or the measurement throws.
            base.GInfo.AddGraphics(null);
            try
            {
                // The cast goes through object and throws if the splitter field was not replaced.
                MyMainFormSplitContainerSplitter splitter = (MyMainFormSplitContainerSplitter)(object)this.Splitter;
                return splitter.CalcSize(base.GInfo.Graphics);
            }
            finally
            {
                base.GInfo.ReleaseGraphics();
            }
        }

    }
}
