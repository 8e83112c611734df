/*
 * Breadcrumb selector that replaces its view info with MyBreadCrumbSelectorViewInfo, which is
 * created on first access and then reused.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.BreadCrumbEditSelector;
using DevExpress.XtraEditors.ViewInfo;

namespace SolsaRel.Skinning.CustomBreadCrumbEdit
{
    public class MyBreadCrumbSelector : BreadCrumbSelector
    {
        private MyBreadCrumbSelectorViewInfo _viewInfo;

        public MyBreadCrumbSelector(IBreadCrumbOwner owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Lazy creation means a request made before this constructor's body runs still receives an
        /// instance.
        /// </summary>
        protected override BaseControlViewInfo ViewInfo
        {
            get { return _viewInfo ?? (_viewInfo = new MyBreadCrumbSelectorViewInfo(this)); }
        }
    }
}
