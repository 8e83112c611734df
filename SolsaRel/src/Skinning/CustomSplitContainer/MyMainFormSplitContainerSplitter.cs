/*
 * A split-container splitter that exposes a public size measurement, which
 * MyMainFormSplitContainerViewInfo uses as the splitter thickness.
 */
using System;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using System.Drawing;
using DevExpress.XtraEditors.Drawing;
namespace SolsaRel.Skinning.CustomSplitContainer
{
    public class MyMainFormSplitContainerSplitter : DevExpress.XtraEditors.Drawing.SplitContainerSplitter
    {

        public MyMainFormSplitContainerSplitter(DevExpress.XtraEditors.SplitContainerControl container)
            : base(container)
        {
        }


        /// <summary>
        /// Measures the minimum bounds the painter needs for the current info and reduces them to
        /// one number through Helper.GetSize. It clamps the result to at least 1, so a zero
        /// measurement still leaves a splitter.
        /// </summary>
        public int CalcSize(Graphics g)
        {
            Size size = DevExpress.Utils.Drawing.ObjectPainter.CalcObjectMinBounds(g, base.Painter, base.Info).Size;
            return Math.Max(1, base.Helper.GetSize(size));
        }
    }
}
