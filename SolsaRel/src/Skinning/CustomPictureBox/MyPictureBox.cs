/*
 * A plain picture box whose only change is a zero default margin on all four sides.
 */
using System.Windows.Forms;

namespace SolsaRel.Skinning.CustomPictureBox
{
    public class MyPictureBox : PictureBox
    {
        protected override Padding DefaultMargin
        {
            get
            {
                return new Padding(0, 0, 0, 0);
            }
        }
    }
}
