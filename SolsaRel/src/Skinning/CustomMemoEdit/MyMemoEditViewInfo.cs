/*
 * A memo edit view info that shrinks and shifts the text content area before the base lays it out.
 * It also chooses a custom skin border painter when it has a provider with non-empty border skin
 * info. The one-argument constructor leaves the provider null, so that path always uses the base
 * border painter.
 */
using System.Drawing;
using DevExpress.Accessibility;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.Skins;
using UtilsNativeMethods = DevExpress.Utils.Paint.NativeMethods;
using DevExpress.XtraEditors.Repository;
using SolsaRel.Skinning.CustomTextEdit.BorderSkinning;
using System.Windows.Forms;

namespace SolsaRel.Skinning.CustomMemoEdit
{
    public class MyMemoEditViewInfo : DevExpress.XtraEditors.ViewInfo.MemoEditViewInfo
    {
        private readonly IMyBorderSkinInfoProvider _skinInfoProvider;

        private const int MyTextSideIndent = 1;
        private const int MyTextSideIndentTop = 3;

        public MyMemoEditViewInfo(RepositoryItem item, IMyBorderSkinInfoProvider skinInfoProvider)
            : base(item)
        {
            this._skinInfoProvider = skinInfoProvider;
        }

        public MyMemoEditViewInfo(RepositoryItem item)
            : base(item)
        { }

        /// <summary>
        /// Example: bounds at (10, 20), sized 200 by 100, become (11, 23), sized 200 by 95. The
        /// width is unchanged, so the content rect reaches 1 pixel further right than the original
        /// bounds.
        /// </summary>
        protected override void CalcContentRect(Rectangle bounds)
        {
            var p = bounds.Location;
            bounds.Location = new Point(p.X + MyTextSideIndent, bounds.Location.Y + MyTextSideIndentTop);

            bounds.Width = bounds.Width;
            bounds.Height = bounds.Height - 5;

            base.CalcContentRect(bounds);
        }

        protected override BorderPainter GetDefaultSkinBorderPainter(ISkinProvider provider)
        {
            // Falls back to the base painter in design mode, with no provider, or with empty skin
            // info; otherwise MySkinTextBorderPainter gets the provider.
            if (DesignModeHelper.IsDesignMode || this._skinInfoProvider == null || this._skinInfoProvider.BorderSkinInfo.IsEmpty())
                return base.GetDefaultSkinBorderPainter(provider);

            return new SolsaRel.Skinning.CustomTextEdit.BorderSkinning.MySkinTextBorderPainter(provider, _skinInfoProvider);
        }
    }
}
