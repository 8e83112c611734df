/*
 * View info for the standard text editor. It indents left-aligned text and, outside the designer,
 * uses MySkinTextBorderPainter when the owning editor supplies a non-empty border skin info. The
 * single-argument constructor leaves the provider null, so views built with it always use the
 * stock border painter.
 */
using System.Drawing;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using SolsaRel.Skinning.CustomTextEdit.BorderSkinning;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Mask;
namespace SolsaRel.Skinning.CustomTextEdit.Normal
{
    public class MyTextEditViewInfo : TextEditViewInfo
    {
        internal const int MyTextSideIndent = 4;


        private readonly IMyBorderSkinInfoProvider _skinInfoProvider;


        public MyTextEditViewInfo(RepositoryItem item, IMyBorderSkinInfoProvider skinInfoProvider)
            : base(item)
        {
            this._skinInfoProvider = skinInfoProvider;
        }

        public MyTextEditViewInfo(RepositoryItem item)
            : base(item)
        {
        }

        /// <summary>
        /// Only Near or Default horizontal alignment gets the indent, so centred or right-aligned
        /// text keeps its full width. For example, bounds (0,0,100,20) become (4,0,96,20), which
        /// keeps the right edge at 100. Without an owner editor no indent is applied.
        /// </summary>
        protected override void CalcContentRect(Rectangle bounds)
        {
            if (this.OwnerEdit != null &&
                ((this.OwnerEdit.Properties.Appearance.TextOptions.HAlignment == DevExpress.Utils.HorzAlignment.Near) ||
                (this.OwnerEdit.Properties.Appearance.TextOptions.HAlignment == DevExpress.Utils.HorzAlignment.Default)))
            {
                bounds.Location = new Point(bounds.Location.X + MyTextSideIndent, bounds.Location.Y);
                bounds.Width -= MyTextSideIndent;
            }

            base.CalcContentRect(bounds);
        }


        protected override BorderPainter GetDefaultSkinBorderPainter(DevExpress.Skins.ISkinProvider provider)
        {
            if (DesignModeHelper.IsDesignMode)
            {
                return base.GetDefaultSkinBorderPainter(provider);
            }

            // The provider is the owning editor that RepositoryItemMyTextEdit casts; a null
            // provider or an empty info falls back to the base painter.
            if (_skinInfoProvider == null
                || _skinInfoProvider.BorderSkinInfo.IsEmpty())
            {
                return base.GetDefaultSkinBorderPainter(provider);
            }

            return new MySkinTextBorderPainter(provider, _skinInfoProvider);
        }
    }
}
