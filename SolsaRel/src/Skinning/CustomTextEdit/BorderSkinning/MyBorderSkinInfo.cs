/*
 * Holds the skin element names a text border uses for the normal, disabled, focused and hover
 * states; MySkinTextBorderPainter looks them up in the common skin.
 */
namespace SolsaRel.Skinning.CustomTextEdit.BorderSkinning
{
    public class MyBorderSkinInfo
    {
        /// <summary>
        /// Builds a new instance on every read, so a caller can change the result without affecting
        /// other callers.
        /// </summary>
        public static MyBorderSkinInfo Default
        {
            get
            {
                return new MyBorderSkinInfo
                {
                    SkinElementNameNormal = "RalvenorTextBorder",
                    SkinElementNameDisabled = "RalvenorTextBorderDisabled",
                    SkinElementNameFocused = "RalvenorTextBorderFocused",
                    SkinElementNameHover = "RalvenorTextBorderHover"
                };
            }
        }

        public string SkinElementNameNormal { get; set; }
        public string SkinElementNameDisabled { get; set; }
        public string SkinElementNameFocused { get; set; }
        public string SkinElementNameHover { get; set; }
    }
}
