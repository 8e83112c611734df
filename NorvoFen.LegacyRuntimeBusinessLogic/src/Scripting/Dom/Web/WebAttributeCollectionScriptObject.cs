/*
 * Script collection of web attributes, addressable by position or by name. A name lookup asks the
 * wrapped WebAttributeCollection for its index and then reads the script-side list. This works
 * because that list was built in the collection's own enumeration order.
 */
#region

using System.Collections;
using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Attributes;

#endregion

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web
{
	[System.Runtime.InteropServices.ComVisible(true)]
	public class WebAttributeCollectionScriptObject : BaseCollectionScriptObject
	{
		private readonly NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Attributes.WebAttributeCollection _associatedObject;

		public WebAttributeCollectionScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Attributes.WebAttributeCollection associatedObject)
			: base(host, scriptContext, convertArray(host, scriptContext, associatedObject))
		{
			this._associatedObject = associatedObject;
		}

		public override string NameForScript
		{
			get { return string.Empty; }
		}

		/// <summary>
		/// Konvertiert eine typisierte Collection in eine Javascript-verträgliche Collection
		/// </summary>
		private static IList convertArray(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, IEnumerable<WebAttribute> associatedObject)
		{
			var list = new ArrayList();
			foreach (var a in associatedObject) list.Add(new WebAttributeScriptObject(host, scriptContext, a));
			return list;
		}

		public WebAttributeScriptObject GetItem(object nameOrIndex)
		{
			// Anything ConvertHelper treats as an integer is used as an index. Any other value
			// becomes a name through "as string", so a key that is neither string nor integer
			// turns into a null name.
			if (ConvertHelper.IsInteger(nameOrIndex)) return (WebAttributeScriptObject) base[ConvertHelper.ToInt32(nameOrIndex)];
			return (WebAttributeScriptObject) base[this._associatedObject.IndexFromName(nameOrIndex as string)];
		}

		public bool Has(object nameOrIndex)
		{
			if (ConvertHelper.IsInteger(nameOrIndex))
			{
				int idx = ConvertHelper.ToInt32(nameOrIndex);
				return (idx >= 0) && (idx < Count);
			}
			// Passes the index found for the name back into Has, so a name ends in the same range
			// check as a number.
			return this.Has(this._associatedObject.IndexFromName(nameOrIndex as string));
		}
	}
}
