using System;
using System.Drawing;

namespace SolsaRel.Skinning
{
    /// <summary>
    /// The skin images, each loaded once from SkinningResources and shared by all controls, so
    /// callers must not dispose them.
    /// </summary>
    public static class SkinningResourcesHolder
    {
        private static readonly Lazy<Bitmap> _x01 = new Lazy<Bitmap>(() => SkinningResources.form_bottom_panel);
        private static readonly Lazy<Bitmap> _x03 = new Lazy<Bitmap>(() => SkinningResources.pfeil_aktiv);
        private static readonly Lazy<Bitmap> _x04 = new Lazy<Bitmap>(() => SkinningResources.pfeil_hover);
        private static readonly Lazy<Bitmap> _x05 = new Lazy<Bitmap>(() => SkinningResources.small_info_information);
        private static readonly Lazy<Bitmap> _x06 = new Lazy<Bitmap>(() => SkinningResources.new_website_varianten_rahmen);
        private static readonly Lazy<Bitmap> _x07 = new Lazy<Bitmap>(() => SkinningResources.new_website_varianten_rahmen_selektiert);
        private static readonly Lazy<Bitmap> _x08 = new Lazy<Bitmap>(() => SkinningResources.new_website_varianten_rahmen_hover);
        private static readonly Lazy<Bitmap> _x09 = new Lazy<Bitmap>(() => SkinningResources.new_website_varianten_rahmen_selektiert_hover);
        private static readonly Lazy<Bitmap> _x14 = new Lazy<Bitmap>(() => SkinningResources.loading_animation_96x96_light_background);
        private static readonly Lazy<Bitmap> _x15 = new Lazy<Bitmap>(() => SkinningResources.loading_animation_24x24_light_background);
        private static readonly Lazy<Bitmap> _x22 = new Lazy<Bitmap>(() => SkinningResources.varianten_rahmen);
        private static readonly Lazy<Bitmap> _x23 = new Lazy<Bitmap>(() => SkinningResources.varianten_rahmen_selektiert);
        private static readonly Lazy<Bitmap> _x24 = new Lazy<Bitmap>(() => SkinningResources.varianten_rahmen_hover);
        private static readonly Lazy<Bitmap> _x25 = new Lazy<Bitmap>(() => SkinningResources.varianten_rahmen_selektiert_hover);
        private static readonly Lazy<Bitmap> _x26 = new Lazy<Bitmap>(() => SkinningResources.layoutdesigner_layout_rahmen);
        private static readonly Lazy<Bitmap> _x27 = new Lazy<Bitmap>(() => SkinningResources.layoutdesigner_layout_rahmen_selektiert);
        private static readonly Lazy<Bitmap> _x28 = new Lazy<Bitmap>(() => SkinningResources.layoutdesigner_layout_rahmen_hover);
        private static readonly Lazy<Bitmap> _x29 = new Lazy<Bitmap>(() => SkinningResources.layoutdesigner_layout_rahmen_selektiert_hover);
        private static readonly Lazy<Bitmap> _x30 = new Lazy<Bitmap>(() => SkinningResources.notify_bar_close_hover);
        private static readonly Lazy<Bitmap> _x31 = new Lazy<Bitmap>(() => SkinningResources.notify_bar_close_normal);
        private static readonly Lazy<Bitmap> _x36 = new Lazy<Bitmap>(() => SkinningResources.navigate_down);
        private static readonly Lazy<Bitmap> _x37 = new Lazy<Bitmap>(() => SkinningResources.navigate_up);
        private static readonly Lazy<Bitmap> _x45 = new Lazy<Bitmap>(() => SkinningResources.maintree_hover_row_normal);
        private static readonly Lazy<Bitmap> _x46 = new Lazy<Bitmap>(() => SkinningResources.maintree_selected_hover);
        private static readonly Lazy<Bitmap> _x47 = new Lazy<Bitmap>(() => SkinningResources.maintree_hover_row_hover);
        private static readonly Lazy<Bitmap> _x48 = new Lazy<Bitmap>(() => SkinningResources.maintree_selected_normal);
        private static readonly Lazy<Bitmap> _x49 = new Lazy<Bitmap>(() => SkinningResources.plus);
        private static readonly Lazy<Bitmap> _x50 = new Lazy<Bitmap>(() => SkinningResources.plus_hover);
        private static readonly Lazy<Bitmap> _x51 = new Lazy<Bitmap>(() => SkinningResources.icon_bearbeiten);
        private static readonly Lazy<Bitmap> _x52 = new Lazy<Bitmap>(() => SkinningResources.icon_bearbeiten_hover);
        private static readonly Lazy<Bitmap> _x56 = new Lazy<Bitmap>(() => SkinningResources.checkerboard);
        private static readonly Lazy<Bitmap> _x57 = new Lazy<Bitmap>(() => SkinningResources.gradient_edit);
        private static readonly Lazy<Bitmap> _x58 = new Lazy<Bitmap>(() => SkinningResources.gradient_delete);

        public static Bitmap X01 => _x01.Value;
        public static Bitmap X03 => _x03.Value;
        public static Bitmap X04 => _x04.Value;
        public static Bitmap X05 => _x05.Value;
        public static Bitmap X06 => _x06.Value;
        public static Bitmap X07 => _x07.Value;
        public static Bitmap X08 => _x08.Value;
        public static Bitmap X09 => _x09.Value;
        public static Bitmap X14 => _x14.Value;
        public static Bitmap X15 => _x15.Value;
        public static Bitmap X22 => _x22.Value;
        public static Bitmap X23 => _x23.Value;
        public static Bitmap X24 => _x24.Value;
        public static Bitmap X25 => _x25.Value;
        public static Bitmap X26 => _x26.Value;
        public static Bitmap X27 => _x27.Value;
        public static Bitmap X28 => _x28.Value;
        public static Bitmap X29 => _x29.Value;
        public static Bitmap X30 => _x30.Value;
        public static Bitmap X31 => _x31.Value;
        public static Bitmap X36 => _x36.Value;
        public static Bitmap X37 => _x37.Value;
        public static Bitmap X45 => _x45.Value;
        public static Bitmap X46 => _x46.Value;
        public static Bitmap X47 => _x47.Value;
        public static Bitmap X48 => _x48.Value;
        public static Bitmap X49 => _x49.Value;
        public static Bitmap X50 => _x50.Value;
        public static Bitmap X51 => _x51.Value;
        public static Bitmap X52 => _x52.Value;
        public static Bitmap X56 => _x56.Value;
        public static Bitmap X57 => _x57.Value;
        public static Bitmap X58 => _x58.Value;
    }
}
