/*
 * Pairs the two form-mailer script URLs defined on WebFormAssetController with localized display
 * texts from Resources. The internal fields hold one pair each, and ScriptUrls publishes them as a
 * public array of new objects.
 */
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Forms
{
    public class FormAssetUrlInfo
    {
        public string Text { get; set; }
        public string Url { get; set; }
    }


    public static class FormAssetUrls
    {
        #region Command
        internal static readonly FormAssetUrlInfo PhpScriptUrl
            = new FormAssetUrlInfo()
                  {
                      Text = Resources.FormUrlPhpScript,
                      Url = WebFormAssetController.PhpScriptUrl
                  };
        internal static readonly FormAssetUrlInfo PhpCaptchaScriptUrl
            = new FormAssetUrlInfo()
            {
                Text = Resources.FormUrlPhpCaptchaScript,
                Url = WebFormAssetController.PhpCaptchaScriptUrl
            };
        #endregion

        #region Collection of FormRelayScriptUrlTypes
        /// <summary>
        /// Elements are copies built from the fields above during type initialization, in the order
        /// plain script then captcha script, so changing an element's Text or Url leaves the
        /// internal fields unchanged.
        /// </summary>
        public static readonly FormAssetUrlInfo[] ScriptUrls =
            new FormAssetUrlInfo[] {
                                       new FormAssetUrlInfo(){ Text = PhpScriptUrl.Text, Url = PhpScriptUrl.Url },
                                       new FormAssetUrlInfo(){ Text = PhpCaptchaScriptUrl.Text, Url = PhpCaptchaScriptUrl.Url },
                                   };
        #endregion
    }
}
