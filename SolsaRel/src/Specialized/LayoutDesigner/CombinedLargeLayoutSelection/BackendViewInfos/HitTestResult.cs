using SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.BackendInfos;

namespace SolsaRel.Specialized.LayoutDesigner.CombinedLargeLayoutSelection.BackendViewInfos
{
    internal class HitTestResult
    {
        public BackendLayoutWrapper Layout { get; set; }
    }
}
