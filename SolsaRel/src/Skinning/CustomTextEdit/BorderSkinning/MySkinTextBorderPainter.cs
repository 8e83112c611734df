/*
 * Paints a text editor's border from named skin elements chosen by editor state. The element names
 * come from the provider's MyBorderSkinInfo, and the provider's Want flags decide whether each
 * non-normal state uses its own element. CreateInfo checks disabled, then focused, then hover, and
 * otherwise uses the normal element.
 */
using DevExpress.Utils.Drawing;
using DevExpress.Skins;
using DevExpress.LookAndFeel;
namespace SolsaRel.Skinning.CustomTextEdit.BorderSkinning
{
    public class MySkinTextBorderPainter : SkinTextBorderPainter
    {
        /// <summary>
        /// Never null: an empty MyBorderSkinInfo is used when the provider or its info is missing,
        /// so CreateInfo can read names without null checks.
        /// </summary>
        private readonly MyBorderSkinInfo _skinInfo;
        private readonly IMyBorderSkinInfoProvider _skinInfoProvider;
        public MySkinTextBorderPainter(ISkinProvider provider, IMyBorderSkinInfoProvider skinInfoProvider)
            : base(provider)
        {
            this._skinInfo = (skinInfoProvider == null || skinInfoProvider.BorderSkinInfo == null)
                ? new MyBorderSkinInfo()
                : skinInfoProvider.BorderSkinInfo;
            this._skinInfoProvider = skinInfoProvider;
        }


        /// <summary>
        /// Order matters: a disabled editor that also has Hot set never shows the hover element. A
        /// state whose name is empty falls through to the next check; for example, a focused and
        /// hot editor with no focused name but a hover name gets the hover element.
        /// </summary>
        protected override DevExpress.Skins.SkinElementInfo CreateInfo(DevExpress.Utils.Drawing.ObjectInfoArgs e)
        {
            if (isDisabled(e) && !string.IsNullOrEmpty(_skinInfo.SkinElementNameDisabled))
            {
                return new DevExpress.Skins.SkinElementInfo(DevExpress.Skins.CommonSkins.GetSkin(this.Provider)[_skinInfo.SkinElementNameDisabled]);
            }


            if (isFocused(e) && !string.IsNullOrEmpty(_skinInfo.SkinElementNameFocused))
            {
                return new DevExpress.Skins.SkinElementInfo(DevExpress.Skins.CommonSkins.GetSkin(this.Provider)[_skinInfo.SkinElementNameFocused]);
            }

            if (isHover(e) && !string.IsNullOrEmpty(_skinInfo.SkinElementNameHover))
            {
                return new DevExpress.Skins.SkinElementInfo(DevExpress.Skins.CommonSkins.GetSkin(this.Provider)[_skinInfo.SkinElementNameHover]);
            }

            // The normal name is used without an emptiness check; both view infos create this
            // painter only when IsEmpty is false, which means the normal name is set.
            return new DevExpress.Skins.SkinElementInfo(DevExpress.Skins.CommonSkins.GetSkin(this.Provider)[_skinInfo.SkinElementNameNormal]);
        }

        private bool isDisabled(ObjectInfoArgs e)
        {
            return e.State.HasFlag(ObjectState.Disabled)
                && _skinInfoProvider != null
                && _skinInfoProvider.WantDisabledBorder;
        }

        /// <summary>
        /// Focused and hover both exclude Disabled, so a disabled editor gets a non-normal element
        /// only when WantDisabledBorder is true.
        /// </summary>
        private bool isFocused(ObjectInfoArgs e)
        {
            return (!e.State.HasFlag(ObjectState.Disabled))
                && e.State.HasFlag(ObjectState.Selected)
                && _skinInfoProvider != null
                && _skinInfoProvider.WantFocusBorder;
        }

        private bool isHover(ObjectInfoArgs e)
        {
            return (!e.State.HasFlag(ObjectState.Disabled))
                && e.State.HasFlag(ObjectState.Hot)
                && _skinInfoProvider != null
                && _skinInfoProvider.WantHoverBorder;
        }
    }
}
