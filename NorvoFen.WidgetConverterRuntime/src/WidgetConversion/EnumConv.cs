/*
 * Turns stored codes into the names written to the widget JSON and falls back to a default for
 * unknown input. Dialog sizes accept either the numeric code or the name. Required features are
 * parsed as numbers and named through a private enum.
 */
using System;
using ZetaShortPaths;

namespace NorvoFen.WidgetConverterRuntime.WidgetConversion
{
    static class EnumConv
    {
        /// <summary>
        /// Codes 0, 1 and 2 map to names; any other number gives Normal, as 0 does.
        /// </summary>
        public static string ReadWebStyleVisibilityKind(int i)
        {
            switch (i)
            {
                case 0: return "Normal";
                case 1: return "Internal";
                case 2: return "All";
            }
            return "Normal";
        }

        /// <summary>
        /// Example: "1" or "percentage" gives Percentage, while null, "", "0", "2" and "px" all
        /// give Pixel.
        /// </summary>
        public static string ReadDialogSizeType(string s)
        {
            if (string.IsNullOrEmpty(s))
                return "Pixel";

            if (s == "0" || s.EqualsNoCase("Pixel"))
                return "Pixel";
            if (s == "1" || s.EqualsNoCase("Percentage"))
                return "Percentage";

            return "Pixel";
        }

        /// <summary>
        /// Uses the same codes and fallback as the dialog size reading.
        /// </summary>
        public static string ReadOfyType(string s)
        {
            return ReadDialogSizeType(s);
        }

        /// <summary>
        /// The input is parsed as a decimal number while the enum values are written in hex, so
        /// "16" gives HasTemplateEditor (0x10) and "17" gives HasDatabaseStyles (0x11). A number
        /// with no member, such as "2", is written as "2", and non-numeric text throws.
        /// </summary>
        public static string ReadReqFeature(string s)
        {
            if (string.IsNullOrEmpty(s))
                return nameof(FeatureType.None);
            return ((FeatureType)Convert.ToInt32(s)).ToString();
        }

        enum FeatureType
        {
            None = 0x0,
            AddWatermark = 0x1,
            LimitCountProjectFolders = 0x4,
            HasTemplateEditor = 0x10,
            HasDatabaseStyles = 0x11,
            HasUserdefinedArticeStyles = 0x12,
            HasSpellChecker = 0x13,
            HasStatistics = 0x14,
            HasRenderAbilityMultipleTemplates = 0x15,
            HasDatabaseMover = 0x16,
            HasSitemaps = 0x17,
            HasRssFeeds = 0x18,
            HasRobotsTxt = 0x19,
            HasUrlRewrite = 0x20,
            HasTemplateMainMenu = 0x21,
            HasDynamicFileAssets = 0x22,
            CanUseOnlineObjects = 0x30,
            CanManageChangeLog = 0x31,
            CanManagePlugins = 0x32,
            CanManageFolders = 0x33,
            CanSendReceiveProject = 0x34,
            CanImportExistingProject = 0x35,
            CanChangeWebFolders = 0x37,
            CanChangeEncoding = 0x38,
            CanPrintWebsite = 0x39,
            IsNetworkCapable = 0x40,
            HasActiveDirectoryIntegration = 0x50,
            HasWorkflow = 0x51,
            HasUserManagement = 0x52,
            HasOnlineshop = 0x53,
            IsPortable = 0x54,
            HasOnlineCms = 0x55,
            LayoutsLevel1 = 0x60,
            LayoutsLevel2 = 0x61,
            HasCustomPageSettings = 0x90,
            Manufacturer = 0x99
        }
    }
}
