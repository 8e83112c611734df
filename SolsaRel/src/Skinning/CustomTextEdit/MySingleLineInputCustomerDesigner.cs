/*
 * Designers that add a medium-priority baseline snap line so the forms designer can align text: 21
 * pixels down for single-line inputs and 20 for buttons.
 */
using System.Collections;
using System.Windows.Forms.Design;
using System.Windows.Forms.Design.Behavior;
using DevExpress.XtraEditors;
namespace SolsaRel.Skinning.CustomTextEdit
{
    public class MySingleLineInputCustomerDesigner : ControlDesigner
    {
        public override IList SnapLines
        {
            get
            {
                // When the base returns no list a new one is created, so the baseline is always
                // added.
                IList snapLines = base.SnapLines ?? new ArrayList();
                snapLines.Add(new SnapLine(SnapLineType.Baseline, 21, SnapLinePriority.Medium));
                return snapLines;
            }
        }
    }


    public class MyButtonCustomerDesigner : ControlDesigner
    {
        public override IList SnapLines
        {
            get
            {
                IList snapLines = base.SnapLines ?? new ArrayList();
                snapLines.Add(new SnapLine(SnapLineType.Baseline, 20, SnapLinePriority.Medium));
                return snapLines;
            }
        }
    }
}
