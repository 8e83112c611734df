/*
 * Horizontal scroll bar that adds nothing to the HScrollBar it extends.
 */
using DevExpress.XtraEditors;

namespace SolsaRel.Skinning.CustomScrollBar
{
  public class MyHScrollBar : HScrollBar
  {
  }
}
