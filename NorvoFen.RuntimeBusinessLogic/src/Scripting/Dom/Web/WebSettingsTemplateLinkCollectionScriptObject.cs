using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.RuntimeBusinessLogic.TemplateWebbingConnection;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web {

/// <summary>
/// Script-facing wrapper over the template links; each link is wrapped once at construction, so
/// later changes to the source collection are not reflected.
/// </summary>
[ComVisible(true)]
public class WebSettingsTemplateLinkCollectionScriptObject : BaseCollectionScriptObject {

	public WebSettingsTemplateLinkCollectionScriptObject(ScriptContext scriptContext, WebSettingsTemplateLinkCollection associatedObject) 
		: base(scriptContext, convertArray(scriptContext, associatedObject)) {
		
		this._associatedObject = associatedObject;
	}


	static IList convertArray(ScriptContext scriptContext, IEnumerable<WebSettingsTemplateLink> associatedObject) {
		ArrayList templateLinkScriptObjectList = new ArrayList();
		foreach (WebSettingsTemplateLink templateLink in associatedObject) {
			templateLinkScriptObjectList.Add(new WebSettingsTemplateLinkScriptObject(scriptContext, templateLink));
		}
		return templateLinkScriptObjectList;
	}


	public WebSettingsTemplateLinkScriptObject GetItem(int index) {
		// The cast holds because convertArray only adds WebSettingsTemplateLinkScriptObject
		// instances.
		return (WebSettingsTemplateLinkScriptObject)this[index];
	}


	#region PROTECTED OVERRIDES
	/// <summary>
	/// Empty name, so this collection has no name of its own in scripts.
	/// </summary>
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
