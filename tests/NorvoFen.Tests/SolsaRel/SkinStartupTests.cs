using System.Reflection;
using System.Threading;
using DevExpress.XtraEditors;
using SolsaRel;
using SolsaRel.Skinning;
using SolsaRel.Skinning.CustomForm;
using SolsaRel.Skinning.CustomTextEdit.Normal;
using Xunit;

namespace NorvoFen.Tests.SolsaRel
{
    [Collection(UiThread.Collection)]
    public class SkinStartupTests
    {
        [Fact]
        public void InitializeAll_LeavesDesignModeSoEditorsGetTheirSkinnedViewInfo()
        {
            bool designModeBefore = false;
            object viewInfo = null;
            int bottomPanelHeight = 0;

            var thread = new Thread(() =>
            {
                designModeBefore = DesignModeHelper.IsDesignMode;
                SkinHelper.InitializeAll();
                using (var edit = new MyTextEdit())
                using (var panel = new FormBottomPanel())
                {
                    viewInfo = typeof(BaseEdit).GetField("_viewInfo", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(edit);
                    bottomPanelHeight = panel.MinimumSize.Height;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();

            Assert.True(designModeBefore);
            Assert.IsType<MyTextEditViewInfo>(viewInfo);
            // The bottom panel's height is its skin image's, read from the embedded resources.
            Assert.Equal(48, bottomPanelHeight);
        }
    }
}
