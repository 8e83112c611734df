using System.Drawing;
using SolsaRel.Specialized.TabArticle.TopSelection.BackendBase;
using SolsaRel.Specialized.TabArticle.TopSelection.BackendDimensions;
using SolsaRel.Specialized.TabArticle.TopSelection.BackendInfos;

namespace SolsaRel.Specialized.TabArticle.TopSelection.BackendViewInfos
{
    internal static class OneCombinedItemViewInfo
    {
        /// <summary>
        /// The tab under the point (tabs start 8 pixels in, 12 pixels apart) and whether the point
        /// is on the add button at the right end.
        /// </summary>
        public static HitTestResult HitTest(Point location, BackendTabItemWrapper[] infos, Size clientSize)
        {
            var hitTestResult = new HitTestResult();

            if (infos != null)
            {
                foreach (var info in infos)
                {
                    if (GetHitItemRect(info).Contains(location))
                    {
                        hitTestResult.Layout = info;
                        break;
                    }
                }
            }

            var plusRectangle = new Rectangle(
                clientSize.Width - 8 - ImageInfos.PlusWidth,
                (clientSize.Height - ImageInfos.PlusHeight) / 2,
                ImageInfos.PlusWidth,
                ImageInfos.PlusHeight);
            hitTestResult.OverPlus = plusRectangle.Contains(location);

            return hitTestResult;
        }

        public static Rectangle GetHitItemRect(BackendTabItemWrapper info)
        {
            return new Rectangle(HitTestHelper.GetCombinedItemStartX(info.Index), 0,
                DimensionInfos.OneLayoutBlockWidth, DimensionInfos.OneLayoutBlockHeight);
        }
    }
}
