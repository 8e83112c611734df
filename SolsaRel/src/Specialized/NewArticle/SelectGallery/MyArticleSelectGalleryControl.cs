/*
 * A DevExpress gallery control that lists article categories as captioned groups of image-and-text
 * items, with one item checked at a time. When the control is created it applies fonts, colors,
 * layout and single-check behavior from the SkinHelper dimensions. Outside design mode it also
 * substitutes custom gallery, view-info and painter objects through its Create overrides. Callers
 * fill it with AddArticles, which sorts categories and items by OrderPosition and checks the first
 * item, and then read the choice with GetSelectedItem. Check changes are relayed as
 * SelectedIndexchanged, and the border and background are pinned so they cannot be changed.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars.Ribbon.Drawing;
using DevExpress.XtraBars.Ribbon.Gallery;
using DevExpress.XtraEditors.Controls;
using SolsaRel.Specialized.NewArticle.Infos;
using SolsaRel.Skinning;

namespace SolsaRel.Specialized.NewArticle.SelectGallery {
    [ToolboxItem(true)]
    [Designer("DevExpress.XtraBars.Ribbon.Design.GalleryControlDesigner, DevExpress.XtraBars.v14.2.Design", typeof(IDesigner))]
    [ProvideProperty("PopupContextMenu", typeof(Control))]
    public class MyArticleSelectGalleryControl : GalleryControl {
        /// <summary>
        /// Pixel sizes; ImageWidth and ImageHeight become Gallery.ImageSize in OnCreateControl.
        /// </summary>
        internal const int ImageWidth = 48;
        internal const int ImageHeight = 48;
        internal const int ItemWidth = 160;
        internal const int ItemHeight = 54;

        protected override void OnCreateControl() {
            base.OnCreateControl();

            var dimensions = SkinHelper.ArticleSelectGalleryDimensions;

            // Set before the design-mode check, so it applies in the designer too; everything
            // after the check runs only at run time.
            Appearance.Font = dimensions.ItemFont;

            if (DesignMode) {
                return;
            }

            BackColor = dimensions.BackgroundColor;
            Gallery.ItemImageLayout = ImageLayoutMode.Squeeze;
            Gallery.ImageSize = new Size(ImageWidth, ImageHeight);
            Gallery.ShowItemText = true;
            Gallery.ColumnCount = 200;
            Gallery.ShowScrollBar = ShowScrollBar.Hide;
            // Together with SingleCheck below, this keeps exactly the last checked item checked
            // when empty space is clicked, which GetSelectedItem relies on.
            Gallery.ClearSelectionOnClickEmptySpace = false;
            Gallery.AllowFilter = false;
            Gallery.ShowGroupCaption = true;
            Gallery.ItemCheckMode = ItemCheckMode.SingleCheck;
            Gallery.DrawImageBackground = false;
            Gallery.CheckSelectedItemViaKeyboard = true;
            Gallery.ItemImageLocation = Locations.Left;
            Gallery.ItemTextPadding = new SkinPaddingEdges(0, 0, 8, 0);

            // Disabled items reuse the normal color, and Pressed gets the selected color, because
            // the item painter maps selected states to the Pressed appearance.
            setTextOptions(Gallery.Appearance.ItemCaptionAppearance.Normal, dimensions.ItemNormalTextColor);
            setTextOptions(Gallery.Appearance.ItemCaptionAppearance.Disabled, dimensions.ItemNormalTextColor);
            setTextOptions(Gallery.Appearance.ItemCaptionAppearance.Hovered, dimensions.ItemNormalHoverTextColor);
            setTextOptions(Gallery.Appearance.ItemCaptionAppearance.Pressed, dimensions.ItemSelectedTextColor);

            Gallery.Appearance.GroupCaption.Font = dimensions.GroupFont;
            Gallery.Appearance.GroupCaption.ForeColor = dimensions.GroupTextColor;
            // Top alignment matters because the group painter moves caption text down below a
            // separator line for every group after the first.
            Gallery.Appearance.GroupCaption.TextOptions.VAlignment = VertAlignment.Top;

            Gallery.Appearance.GroupCaption.Options.UseFont = true;
            Gallery.Appearance.GroupCaption.Options.UseTextOptions = true;
            Gallery.Appearance.GroupCaption.Options.UseForeColor = true;

            Gallery.DistanceBetweenItems = 4;

            // Subscribed only here, so SelectedIndexchanged is raised only after the control has
            // been created outside design mode.
            Gallery.ItemCheckedChanged += gallery_ItemCheckedChanged;
        }

        /// <summary>
        /// Applies the item font, left-aligned and vertically centered text, and the given color to
        /// one state appearance, and sets the Use flags so these values take effect over the
        /// defaults.
        /// </summary>
        private static void setTextOptions(AppearanceObject appearanceObject, Color textColor) {
            appearanceObject.Font = SkinHelper.ArticleSelectGalleryDimensions.ItemFont;
            appearanceObject.TextOptions.HAlignment = HorzAlignment.Near;
            appearanceObject.TextOptions.VAlignment = VertAlignment.Center;
            appearanceObject.ForeColor = textColor;

            appearanceObject.Options.UseForeColor = true;
            appearanceObject.Options.UseFont = true;
            appearanceObject.Options.UseTextOptions = true;
        }

        /// <summary>
        /// Every check change is forwarded with this control as sender; the handler is copied to a
        /// local first so an unsubscribe between the null test and the call cannot leave a null
        /// delegate.
        /// </summary>
        private void gallery_ItemCheckedChanged(object sender, GalleryItemEventArgs e) {
            EventHandler handler = SelectedIndexchanged;

            if (handler != null) {
                handler(this, EventArgs.Empty);
            }
        }

        public event EventHandler SelectedIndexchanged;

        /// <summary>
        /// Returns the Tag of the first checked item, which AddArticles sets to its BaseItemInfo,
        /// or null when nothing is checked.
        /// </summary>
        public BaseItemInfo GetSelectedItem() {
            var items = Gallery.GetCheckedItems();

            if (items == null || items.Count <= 0) {
                return null;
            }

            return (BaseItemInfo)items[0].Tag;
        }

        public void AddArticles(params BaseCategoryInfo[] infos) {
            // Groups are cleared before the null check, so calling with no arguments empties the
            // gallery.
            Gallery.Groups.Clear();

            if (infos == null || infos.Length <= 0) {
                return;
            }

            // Sorting a copy leaves the caller's array untouched; List.Sort is not stable, so
            // entries with equal OrderPosition may come out in any order.
            var categories = infos.ToList();

            categories.Sort((x, y) => x.OrderPosition.CompareTo(y.OrderPosition));

            int itemIndex = 0;
            // counter is the group's display index, stored in its Tag so the group painter can
            // skip the separator for index 0. itemIndex runs across all groups, so only the first
            // item overall starts checked. Example: if category A has no items and category B has
            // two, B's first item is the one checked.
            int counter = 0;

            foreach (var categoryInfo in categories) {
                var group = new MyArticleSelectGalleryItemGroup();
                // Text must be non-null here; captions are shown in upper case.
                group.Caption = categoryInfo.Text.ToUpperInvariant();
                group.Tag = counter;
                Gallery.Groups.Add(group);

                if (categoryInfo.Items != null && categoryInfo.Items.Length > 0) {
                    var items = categoryInfo.Items.ToList();
                    items.Sort((x, y) => x.OrderPosition.CompareTo(y.OrderPosition));

                    foreach (var itemInfo in items) {
                        group.Items.Add(new MyArticleSelectGalleryItem {
                            Caption = itemInfo.Text,
                            Image = itemInfo.Image,
                            Tag = itemInfo,
                            Checked = itemIndex == 0
                        });

                        itemIndex++;
                    }
                }

                counter++;
            }
        }

        protected override GalleryControlClient CreateClient() {
            return new MyArticleSelectGalleryControlClient(this);
        }

        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override BorderStyles BorderStyle {
            get { return BorderStyles.NoBorder; }
            set { base.BorderStyle = BorderStyles.NoBorder; }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Color BackColor {
            get { return SkinHelper.ArticleSelectGalleryDimensions.BackgroundColor; }
            set { base.BackColor = SkinHelper.ArticleSelectGalleryDimensions.BackgroundColor; }
        }

        protected override GalleryControlGallery CreateGallery() {
            // In the designer the base DevExpress gallery, view info and painter are used; the
            // custom ones are used only at run time.
            return DesignModeHelper.IsDesignMode
                ? base.CreateGallery()
                : new MyArticleSelectGalleryControlGallery(this);
        }


        protected override DevExpress.XtraEditors.ViewInfo.BaseStyleControlViewInfo CreateViewInfo() {
            return DesignModeHelper.IsDesignMode
                ? base.CreateViewInfo()
                : new MyArticleSelectGalleryControlViewInfo(this);
        }

        protected override DevExpress.XtraEditors.Drawing.BaseControlPainter CreatePainter() {
            return DesignModeHelper.IsDesignMode
                ? base.CreatePainter()
                : new MyArticleSelectGalleryControlPainter();
        }
    }
}
