/*
 * Adds form-specific read-only properties to the common asset script object for a WebFormAsset.
 * Each property returns the matching value of the wrapped form asset unchanged, and none of them
 * can be set from script.
 */
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets;
using NorvoFen.RuntimeBusinessLogic.Webbing.Assets.Forms;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web
{
	[ComVisible(true)]
	public class WebFormAssetScriptObject : WebAssetScriptObject
	{
		#region | Construction and assignment |

		/// <summary>
		/// Kept alongside the base class's reference under the concrete WebFormAsset type, so the
		/// form members below can be reached without a cast.
		/// </summary>
		private readonly WebFormAsset _associatedObject;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="host">Host.</param>
		/// <param name="scriptContext">Script context.</param>
		/// <param name="associatedObject">Associated object caused by this script object.</param>

		public WebFormAssetScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebFormAsset associatedObject) :
			base(host, scriptContext, associatedObject)
		{
			_associatedObject = associatedObject;
		}

		/// <summary>
		/// Name used when this class is mapped to JScript.
		/// </summary>

		public override string NameForScript
		{
			get { return string.Empty; }
		}

		#endregion
		#region | Get/set methods |

		public string ActionUrl
		{
			get { return _associatedObject.ActionUrl; }
		}

		public string SuccessPageUrl
		{
			get { return _associatedObject.SuccessPageUrl; }
		}

		public string ErrorPageUrl
		{
			get { return _associatedObject.ErrorPageUrl; }
		}

		public string SuccessPageUrlTarget
		{
			get { return _associatedObject.SuccessPageUrlTarget; }
		}

		public string ErrorPageUrlTarget
		{
			get { return _associatedObject.ErrorPageUrlTarget; }
		}

		/// <summary>
		/// The NoFollow flags are booleans kept apart from the URL strings they go with, and the
		/// targets are likewise separate strings, so a script has to read each one on its own.
		/// </summary>
		public bool SuccessPageUrlNoFollow
		{
			get { return _associatedObject.SuccessPageUrlNoFollow; }
		}

		public bool ErrorPageUrlNoFollow
		{
			get { return _associatedObject.ErrorPageUrlNoFollow; }
		}

		public string EMailAddress
		{
			get { return _associatedObject.EMailAddress; }
		}

		/// <summary>
		/// Returned exactly as the asset holds it; this wrapper does not decrypt or re-encode the
		/// value.
		/// </summary>
		public string EncryptedEMailAddress
		{
			get { return _associatedObject.EncryptedEMailAddress; }
		}

		public string EMailSubject
		{
			get { return _associatedObject.EMailSubject; }
		}

		public string GridTemplateName
		{
			get { return _associatedObject.GridTemplateName; }
		}

		#endregion
	}
}
