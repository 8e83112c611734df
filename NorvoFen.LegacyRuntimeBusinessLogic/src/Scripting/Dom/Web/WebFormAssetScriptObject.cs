/*
 * Gives scripts a read-only view of a form asset, forwarding its action and redirect URL settings,
 * e-mail settings and grid template name from the wrapped WebFormAsset. Each value is read from
 * the asset at the moment of access, so nothing is cached here. The same asset is also passed to
 * WebAssetScriptObject for the members shared by all assets.
 */
using System.Runtime.InteropServices;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;

using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets.Forms;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web
{
    [ComVisible(true)]
    public class WebFormAssetScriptObject : WebAssetScriptObject
    {
        private readonly WebFormAsset _associatedObject;

        public WebFormAssetScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebFormAsset associatedObject)
            : base(host, scriptContext, associatedObject)
        {
            _associatedObject = associatedObject;
        }

        public override string NameForScript
        {
            get { return string.Empty; }
        }

        public string ActionUrl { get { return _associatedObject.ActionUrl; } }

        public string SuccessPageUrl { get { return _associatedObject.SuccessPageUrl; } }

        public string ErrorPageUrl { get { return _associatedObject.ErrorPageUrl; } }

        public string SuccessPageUrlTarget { get { return _associatedObject.SuccessPageUrlTarget; } }
        public string ErrorPageUrlTarget { get { return _associatedObject.ErrorPageUrlTarget; } }

        public bool SuccessPageUrlNoFollow { get { return _associatedObject.SuccessPageUrlNoFollow; } }
        public bool ErrorPageUrlNoFollow { get { return _associatedObject.ErrorPageUrlNoFollow; } }

        public string EMailAddress { get { return _associatedObject.EMailAddress; } }
        /// <summary>
        /// Both the plain and the encrypted address are exposed; the encrypted one is taken from
        /// the asset as it is, with no encryption done in this class.
        /// </summary>
        public string EncryptedEMailAddress { get { return _associatedObject.EncryptedEMailAddress; } }
        public string EMailSubject { get { return _associatedObject.EMailSubject; } }

        public string GridTemplateName { get { return _associatedObject.GridTemplateName; } }
    }
}
