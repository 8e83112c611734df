using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web
{
	/// <summary>
	/// Wraps an attribute collection and allows lookup by position or by name.
	/// </summary>
	[ComVisible(true)]
	public class WebAttributeCollectionScriptObject : BaseCollectionScriptObject
	{
		#region | Construction and assignment |

		private readonly WebAttributeCollection _associatedObject;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="host">Host.</param>
		/// <param name="scriptContext">Script context.</param>
		/// <param name="associatedObject">Associated object caused by this script object.</param>

		public WebAttributeCollectionScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebAttributeCollection associatedObject) :
			base(host, scriptContext, convertArray(host, scriptContext, associatedObject))
		{
			_associatedObject = associatedObject;
		}

		/// <summary>
		/// Name used when this class is mapped to JScript.
		/// </summary>

		public override string NameForScript
		{
			get { return String.Empty; }
		}

		#endregion
		#region | Private methods |

		/// <summary>
		/// Convert array.
		/// </summary>
		/// <param name="host">Host.</param>
		/// <param name="scriptContext">Script context.</param>
		/// <param name="associatedObject">Associated object caused by this script object.</param>
		/// <returns>Array with simplfied script objects.</returns>

		private static IList convertArray(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, IEnumerable<WebAttribute> associatedObject)
		{
			ArrayList result = new ArrayList();
			foreach (var webAttribute in associatedObject)
				result.Add(new WebAttributeScriptObject(host, scriptContext, webAttribute));
			return result;
		}

		#endregion
		#region | GetItem(), Has() |

		/// <summary>
		/// Get item.
		/// </summary>
		/// <param name="nameOrIndex">Name or index of the element.</param>
		/// <returns>WebAttribute</returns>

		public WebAttributeScriptObject GetItem(object nameOrIndex)
		{
			// Anything that is not an integer is taken as a name. Through "as", a non-string value
			// becomes a null name.
			if (ConvertHelper.IsInteger(nameOrIndex))
				return (WebAttributeScriptObject)base[ConvertHelper.ToInt32(nameOrIndex)];
			else
				return (WebAttributeScriptObject)base[_associatedObject.IndexFromName(nameOrIndex as string)];
		}

		/// <summary>
		/// Has item.
		/// </summary>
		/// <param name="nameOrIndex">Name or index of the element.</param>
		/// <returns>Whether it contains item.</returns>

		public bool Has(object nameOrIndex)
		{
			if (ConvertHelper.IsInteger(nameOrIndex))
			{
				// The range check below keeps a bad index from throwing. For example, with Count
				// 3, index 3 gives false.
				int nameOrIndexInt32 = ConvertHelper.ToInt32(nameOrIndex);

				return
					nameOrIndexInt32 >= 0 &&
					nameOrIndexInt32 < Count;
			}
			else
				return Has(_associatedObject.IndexFromName(nameOrIndex as string));
		}

		#endregion
	}
}
