/*
 * View info for the large text editor. It shifts the text content area and, outside the designer,
 * uses MySkinTextBorderPainter when the owning editor supplies a non-empty border skin info.
 */
using System.Drawing;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using SolsaRel.Skinning.CustomTextEdit.BorderSkinning;
namespace SolsaRel.Skinning.CustomTextEdit.Large
{

    public class MyLargeTextEditViewInfo : TextEditViewInfo
    {
        /// <summary>
        /// Content offsets; the negative top indent moves the text upward.
        /// </summary>
        internal const int MyLargeTextSideIndent = 6;
        internal const int MyLargeTextTopIndent = -2;


        private readonly IMyBorderSkinInfoProvider _skinInfoProvider;


        public MyLargeTextEditViewInfo(RepositoryItem item, IMyBorderSkinInfoProvider skinInfoProvider)
            : base(item)
        {
            this._skinInfoProvider = skinInfoProvider;
        }

        /// <summary>
        /// Example: bounds (0,0,100,30) become (6,-2,94,32). X moves right by 6 and the width
        /// shrinks by 6, so the right edge stays at 100. Y moves up by 2 and the height grows by 2,
        /// since subtracting the -2 indent adds to it, so the bottom edge stays at 30.
        /// </summary>
        protected override void CalcContentRect(Rectangle bounds)
        {
            bounds.Location = new Point(bounds.Location.X + MyLargeTextSideIndent, bounds.Location.Y + MyLargeTextTopIndent);
            bounds.Width -= MyLargeTextSideIndent;
            bounds.Height -= MyLargeTextTopIndent;
            base.CalcContentRect(bounds);
        }

        protected override BorderPainter GetDefaultSkinBorderPainter(DevExpress.Skins.ISkinProvider provider)
        {
            if (DesignModeHelper.IsDesignMode)
            {
                return base.GetDefaultSkinBorderPainter(provider);
            }

            // The provider is the owning editor that RepositoryItemMyLargeTextEdit casts; when
            // there is no provider or its info is empty, the stock skin border painter is used.
            if (_skinInfoProvider == null
                || _skinInfoProvider.BorderSkinInfo.IsEmpty())
            {
                return base.GetDefaultSkinBorderPainter(provider);
            }

            return new MySkinTextBorderPainter(provider, _skinInfoProvider);
        }

    }
}
