using SolsaRel.Specialized.TabArticle.TopSelection.BackendInfos;

namespace SolsaRel.Specialized.TabArticle.TopSelection.BackendViewInfos
{
    internal class HitTestResult
    {
        public BackendTabItemWrapper Layout { get; set; }

        public bool OverPlus { get; set; }
    }
}
