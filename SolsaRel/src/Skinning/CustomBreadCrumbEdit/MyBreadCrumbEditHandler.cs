/*
 * Keyboard handler that, after the base Enter handling, raises the owning MyBreadCrumbEdit's
 * EnterKeyDown event.
 */
using DevExpress.XtraEditors;

namespace SolsaRel.Skinning.CustomBreadCrumbEdit
{
    public class MyBreadCrumbEditHandler : BreadCrumbEditHandler
    {
        public MyBreadCrumbEditHandler(BreadCrumbEdit owner) : base(owner)
        {
        }

        protected override void OnEnterKeyDown()
        {
            // The cast requires the owner to be a MyBreadCrumbEdit; any other owner throws
            // InvalidCastException after the base handling has already run.
            base.OnEnterKeyDown();
            ((MyBreadCrumbEdit)Owner).NotifyEnterKeyDown();
        }
    }
}
