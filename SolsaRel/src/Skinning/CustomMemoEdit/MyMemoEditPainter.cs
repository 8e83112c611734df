/*
 * Memo edit painter that adds nothing to MemoEditPainter.
 */
using DevExpress.XtraEditors.Drawing;

namespace SolsaRel.Skinning.CustomMemoEdit
{
    public class MyMemoEditPainter : MemoEditPainter
    {
        public MyMemoEditPainter()
        {
        }
    }
}
