/*
 * Exposes a collection of web settings template links to scripts as a COM-visible collection
 * object. The constructor wraps every link in its own script object before the base collection is
 * built, and GetItem reads those wrappers back by index with their concrete type.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web {

[ComVisible(true)]
public class WebSettingsTemplateLinkCollectionScriptObject : BaseCollectionScriptObject {

	/// <summary>
	/// The base constructor runs before this body, so the wrapped list is built by the static
	/// convertArray and passed straight into base.
	/// </summary>
	public WebSettingsTemplateLinkCollectionScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebSettingsTemplateLinkCollection associatedObject) 
		: base(host, scriptContext, convertArray(host, scriptContext, associatedObject)) {
		
		this._associatedObject = associatedObject;
	}


	/// <summary>
	/// Wraps each link in enumeration order, so indexes in the result match the source order. An
	/// empty source gives an empty list, and a null source throws when the foreach starts.
	/// </summary>
	static IList convertArray(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, IEnumerable<WebSettingsTemplateLink> associatedObject) {
		ArrayList templateLinkScriptObjectList = new ArrayList();
		foreach (WebSettingsTemplateLink templateLink in associatedObject) {
			templateLinkScriptObjectList.Add(new WebSettingsTemplateLinkScriptObject(host, scriptContext, templateLink));
		}
		return templateLinkScriptObjectList;
	}


	/// <summary>
	/// The cast holds for items that came from convertArray, which only adds
	/// WebSettingsTemplateLinkScriptObject instances.
	/// </summary>
	public WebSettingsTemplateLinkScriptObject GetItem(int index) {
		return (WebSettingsTemplateLinkScriptObject)this[index];
	}


	#region PROTECTED OVERRIDES
	public override string NameForScript {
		get {
			return string.Empty;
		}
	}
	#endregion PROTECTED OVERRIDES


	#region FIELDS
	readonly WebSettingsTemplateLinkCollection _associatedObject;
	#endregion FIELDS
}
}
