/*
 * Holds the form-mailer script choices, each pairing a resource display text with a URL that
 * starts with a #page(path_to_root) placeholder; both entries point at the same PHP script and
 * differ only in the trailing ?sc query.
 */
namespace NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Forms
{
    public static class FormAssetUrls
    {

        #region Script Urls

        internal static readonly FormAssetUrlInfo PhpScriptUrl = new FormAssetUrlInfo { Text = Properties.Resources.FormUrlPhpScript, Url = "#page(path_to_root)media/Scripting/ServerSideScripting/PHP/formmailer/SendEmail.php?sc" };
        internal static readonly FormAssetUrlInfo PhpCaptchaScriptUrl = new FormAssetUrlInfo { Text = Properties.Resources.FormUrlPhpCaptchaScript, Url = "#page(path_to_root)media/Scripting/ServerSideScripting/PHP/formmailer/SendEmail.php" };

        /// <summary>
        /// The array holds new instances copied from the two fields, so changing an array entry
        /// leaves PhpScriptUrl and PhpCaptchaScriptUrl as they are.
        /// </summary>
        public static readonly FormAssetUrlInfo[] ScriptUrls = new FormAssetUrlInfo[]
            {
                new FormAssetUrlInfo { Text = PhpScriptUrl.Text, Url = PhpScriptUrl.Url },
                new FormAssetUrlInfo { Text = PhpCaptchaScriptUrl.Text, Url = PhpCaptchaScriptUrl.Url },
            };

        #endregion

    }
}
