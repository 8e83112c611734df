/*
 * Helpers for MyBorderSkinInfo: an emptiness test that the view infos check before choosing the
 * custom border painter, and a chainable setter.
 */
namespace SolsaRel.Skinning.CustomTextEdit.BorderSkinning
{
    public static class MyBorderSkinInfoExtensions
    {
        /// <summary>
        /// A null info, or one without a normal element name, counts as empty even when other state
        /// names are set.
        /// </summary>
        public static bool IsEmpty(this MyBorderSkinInfo info)
        {
            return info == null || string.IsNullOrEmpty(info.SkinElementNameNormal);
        }

        /// <summary>
        /// Changes the passed instance and returns it for chaining; a null info throws.
        /// </summary>
        public static MyBorderSkinInfo SetNormal(this MyBorderSkinInfo info, string normalElementName)
        {
            info.SkinElementNameNormal = normalElementName;
            return info;
        }
    }
}
