// Stand-in for the DevExpress.Skins product skin lookups (CommonSkins, EditorsSkins, BarSkins, RibbonSkins, GridSkins) and their element names.
namespace DevExpress.Skins
{
    public static class CommonSkins
    {
        public const string SkinDropDownButton2 = "DropDownButton2";
        public const string SkinGroupPanelCaptionTop = "GroupPanelCaptionTop";
        public const string SkinGroupPanel = "GroupPanel";
        public static Skin GetSkin(ISkinProvider provider) => SkinLookup.GetSkin("Common", provider);
    }

    public static class EditorsSkins
    {
        public const string SkinProgressBorder = "ProgressBorder";
        public const string SkinProgressBorderVert = "ProgressBorderVert";
        public static Skin GetSkin(ISkinProvider provider) => SkinLookup.GetSkin("Editors", provider);
    }

    public static class BarSkins
    {
        public const string SkinPopupMenu = "PopupMenu";
        public const string SkinPopupMenuCheck = "PopupMenuCheck";
        public const string SkinPopupMenuSeparator = "PopupMenuSeparator";
        public static Skin GetSkin(ISkinProvider provider) => SkinLookup.GetSkin("Bars", provider);
    }

    public static class RibbonSkins
    {
        public const string SkinPopupGalleryBackground = "PopupGalleryBackground";
        public const string SkinPopupGalleryFilterPanel = "PopupGalleryFilterPanel";
        public const string SkinPopupGalleryGroupCaption = "PopupGalleryGroupCaption";
        public static Skin GetSkin(ISkinProvider provider) => SkinLookup.GetSkin("Ribbon", provider);
    }

    public static class GridSkins
    {
        public const string SkinPlusMinus = "PlusMinus";
        public static Skin GetSkin(ISkinProvider provider) => SkinLookup.GetSkin("Grid", provider);
    }
}
