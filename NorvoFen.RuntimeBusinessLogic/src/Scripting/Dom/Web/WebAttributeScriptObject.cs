/*
 * Exposes one WebAttribute to scripts. Most properties read and write the wrapped attribute
 * directly, and Page wraps the attribute's page in a SimplifiedWebPageScriptObject. Store and
 * Delete forward to the attribute together with the script context's ContextStoreInformation.
 * Setters only change the wrapped object; Store and Delete are the only calls here that pass store
 * information.
 */
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBusinessLogic.AppHost;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.RuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;

namespace NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Web
{
	[ComVisible(true)]
	public class WebAttributeScriptObject : BaseScriptObject
	{
		#region | Construction and assignment |

		private readonly WebAttribute _associatedObject;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="host">Host.</param>
		/// <param name="scriptContext">Script context.</param>
		/// <param name="associatedObject">Associated object caused by this script object.</param>

		public WebAttributeScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebAttribute associatedObject) :
			base(host, scriptContext)
		{
			_associatedObject = associatedObject;
		}

		#endregion
		#region | Get/set methods |

		public AttributeMode Mode
		{
			get { return _associatedObject.Mode; }
		}

		public bool IsEmpty
		{
			get { return _associatedObject.IsEmpty; }
		}

		public SimplifiedWebPageScriptObject Page
		{
			get
			{
				// A null page gives the script null; otherwise a new wrapper is made on every
				// read.
				WebPage page = _associatedObject.Page;
				return
					page != null ?
					new SimplifiedWebPageScriptObject(Host, RealScriptContext, page) :
					null;
			}
		}

		public int ID
		{
			get { return _associatedObject.ID; }
		}

		/// <summary>
		/// ID is read-only, while PageID, CategoryName, Name, Value and Entail can all be set from
		/// script.
		/// </summary>
		public int PageID
		{
			get { return _associatedObject.PageID; }
			set { _associatedObject.PageID = value; }
		}

		public string CategoryName
		{
			get { return _associatedObject.CategoryName; }
			set { _associatedObject.CategoryName = value; }
		}

		public string Name
		{
			get { return _associatedObject.Name; }
			set { _associatedObject.Name = value; }
		}

		public string Value
		{
			get { return _associatedObject.Value; }
			set { _associatedObject.Value = value; }
		}

		public bool Entail
		{
			get { return _associatedObject.Entail; }
			set { _associatedObject.Entail = value; }
		}

		#endregion
		#region | Access overrides |

		/// <summary>
		/// Name used when this class is mapped to JScript.
		/// </summary>

		public override string NameForScript
		{
			get { return string.Empty; }
		}


		#endregion
		#region | Actual methods |

		public void Store()
		{
			// The store information is read from RealScriptContext at call time, so the context in
			// effect when Store or Delete runs is the one used.
			_associatedObject.Store(RealScriptContext.ContextStoreInformation);
		}

		public void Delete()
		{
			_associatedObject.Delete(RealScriptContext.ContextStoreInformation);
		}

		#endregion
	}
}
