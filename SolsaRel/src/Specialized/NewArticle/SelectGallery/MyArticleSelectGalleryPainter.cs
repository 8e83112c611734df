/*
 * Run-time painting and layout pieces for the article select gallery. The gallery painter supplies
 * the item and group painters and builds the background, group-caption and filter-panel skin
 * elements. These are named as the DevExpress ribbon skin elements with a fixed prefix and are
 * looked up in the skin of the gallery's provider, which is read through reflection. The item
 * painter maps each item state to one of three caption appearances and draws the caption with it.
 * It also records the state on the gallery before drawing the image, so the image tint matches the
 * text. The gallery view info creates the custom group view info.
 */
using System;
using System.Drawing;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Painters;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars.Ribbon.Drawing;
using DevExpress.XtraBars.Ribbon.Gallery;
using DevExpress.XtraBars.Ribbon.ViewInfo;
using SolsaRel.General;

namespace SolsaRel.Specialized.NewArticle.SelectGallery {

    public class MyArticleSelectGalleryControlGalleryItemPainter : GalleryControlGalleryItemPainter {
        /// <summary>
        /// Both skin names get the same prefix the gallery painter uses, so item image backgrounds
        /// and buttons come from a separately named set of skin elements.
        /// </summary>
        protected override string GetImageBackgroundSkinName() {
            string skinName = base.GetImageBackgroundSkinName();
            return "ZetaArticleSelect" + skinName;
        }

        protected override string GetButtonSkinName() {
            string skinName = base.GetButtonSkinName();
            return "ZetaArticleSelect" + skinName;
        }

        public override void Draw(GalleryItemInfoArgs e) {
            base.Draw(e);
        }

        public override bool DrawButtonLast(GalleryItemInfoArgs e) {
            return false;
        }

        /// <summary>
        /// Must run before base.DrawImage, because the gallery's CustomDrawItemImage handler reads
        /// ItemState to choose the tint. The cast depends on the gallery being the custom type,
        /// which is the only gallery that creates this painter.
        /// </summary>
        protected override void DrawImage(GalleryItemInfoArgs e) {
            ((MyArticleSelectGalleryControlGallery)e.Gallery).ItemState = e.State;
            base.DrawImage(e);
        }

        /// <summary>
        /// Normal and Disabled map to Normal, Hot maps to Hovered, and Pressed, Selected and
        /// Hot|Selected map to Pressed; any other combination, such as Hot|Pressed, throws.
        /// Example: a checked item under the mouse reports Hot|Selected and is drawn with the
        /// Pressed (selected) colors.
        /// </summary>
        internal static AppearanceObject GetAppearance(StateAppearances appearances, ObjectState objectState) {
            switch (objectState) {
                case ObjectState.Normal:
                case ObjectState.Disabled:
                    return appearances.Normal;
                case ObjectState.Hot:
                    return appearances.Hovered;
                case ObjectState.Pressed:
                case ObjectState.Selected:
                case ObjectState.Hot | ObjectState.Selected:
                    return appearances.Pressed;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Replaces the base text drawing: the caption is drawn inside the caption bounds with the
        /// appearance chosen for the item's state.
        /// </summary>
        public override void DrawText(GraphicsCache cache, GalleryItemInfoArgs e) {
            var stateAppearances = e.ViewInfo.PaintAppearance.ItemCaptionAppearance;
            var appearance = GetAppearance(stateAppearances, e.State);

            appearance.DrawString(cache, e.ViewInfo.Item.Caption, e.ViewInfo.CaptionBounds);
        }
    }

    public class MyArticleSelectGalleryControlGalleryPainter : GalleryControlGalleryPainter {
        protected override GalleryItemPainter CreateItemPainter() {
            return new MyArticleSelectGalleryControlGalleryItemPainter();
        }

        protected override GalleryItemGroupPainter CreateGroupPainter() {
            return new MyArticleSelectGalleryControlItemGroupPainter();
        }

        public override SkinElementInfo GetBackgroundInfo(BaseGalleryViewInfo viewInfo) {
            // The gallery's Provider is read through reflection as an ISkinProvider; the prefixed
            // popup-gallery background element covers the whole gallery bounds, and a disabled
            // owner control adds the ribbon disabled attributes.
            var skin = RibbonSkins.GetSkin(ReflectionHelpers.GetProperty<ISkinProvider>(viewInfo.Gallery, "Provider"));

            var info = new SkinElementInfo(skin["ZetaArticleSelect" + RibbonSkins.SkinPopupGalleryBackground], viewInfo.Bounds);

            if (viewInfo.OwnerControl != null && !viewInfo.OwnerControl.Enabled) {
                info.Attributes = PaintHelper.RibbonDisabledAttributes;
            }

            return info;
        }

        public override SkinElementInfo GetCaptionPanelInfo(GalleryItemGroupViewInfo viewInfo) {
            var skin = RibbonSkins.GetSkin(ReflectionHelpers.GetProperty<ISkinProvider>(viewInfo.Gallery, "Provider"));

            var info = new SkinElementInfo(skin["ZetaArticleSelect" + RibbonSkins.SkinPopupGalleryGroupCaption], viewInfo.CaptionBounds);

            if (viewInfo.GalleryInfo.OwnerControl != null && !viewInfo.GalleryInfo.OwnerControl.Enabled) {
                info.Attributes = PaintHelper.RibbonDisabledAttributes;
            }

            return info;
        }

        public override SkinElementInfo GetFilterPanelInfo(StandaloneGalleryViewInfo viewInfo) {
            var skin = RibbonSkins.GetSkin(ReflectionHelpers.GetProperty<ISkinProvider>(viewInfo.Gallery, "Provider"));

            // The filter area bounds are also read through reflection. The state starts as Normal,
            // becomes Hot while the hit info is in the filter, and becomes Pressed when the
            // gallery menu is open, which overrides Hot.
            var info = new SkinElementInfo(skin["ZetaArticleSelect" + RibbonSkins.SkinPopupGalleryFilterPanel], ReflectionHelpers.GetProperty<Rectangle>(viewInfo, "FilterAreaBounds")) {
                ImageIndex = -1,
                State = ObjectState.Normal
            };

            if (viewInfo.HitInfo.InGalleryFilter) {
                info.State = ObjectState.Hot;
            }

            if (viewInfo.Gallery.MenuOpened) {
                info.State = ObjectState.Pressed;
            }

            return info;
        }
    }

    public class MyArticleSelectGalleryControlGalleryViewInfo : GalleryControlGalleryViewInfo {
        public MyArticleSelectGalleryControlGalleryViewInfo(GalleryControlGallery gallery) : base(gallery) {
        }

        /// <summary>
        /// Every group gets the custom group view-info type.
        /// </summary>
        protected override GalleryItemGroupViewInfo CreateGroupInfo(BaseGalleryViewInfo galleryInfo, GalleryItemGroup @group) {
            return new MyArticleSelectGalleryItemGroupViewInfo(galleryInfo, group);
        }

        public override int IndentBetweenContentAndControl {
            get {
                return base.IndentBetweenContentAndControl;
            }
        }
    }
}
