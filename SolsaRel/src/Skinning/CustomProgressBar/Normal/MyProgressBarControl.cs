/*
 * A DevExpress progress bar whose default margin is zero on every side, so layouts place it flush
 * against its neighbours.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors;
namespace SolsaRel.Skinning.CustomProgressBar.Normal
{
    public class MyProgressBarControl : ProgressBarControl
    {
        protected override Padding DefaultMargin
        {
            get { return new Padding(0, 0, 0, 0); }
        }

        public MyProgressBarControl()
        {
        }

    }
}
