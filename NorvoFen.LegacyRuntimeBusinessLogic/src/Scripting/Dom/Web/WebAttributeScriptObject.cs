/*
 * Gives scripts one web attribute: read access to its mode, emptiness, ID and page, and read-write
 * access to page ID, category name, name, value and Entail. Setters write straight to the wrapped
 * attribute. Store and Delete hand this script context's store information to the attribute's own
 * methods.
 */
#region

using System.Runtime.InteropServices;
using Ralvenor.VoyagerLibrary.Common;
using NorvoFen.CommonInterfaces;
using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
using NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Base;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Attributes;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Assets;

#endregion

namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web
{
	[ComVisible(true)]
	public class WebAttributeScriptObject : BaseScriptObject
	{
		private readonly WebAttribute _associatedObject;

		public WebAttributeScriptObject(IRuntimeBusinessLogicHost host, ScriptContext scriptContext, WebAttribute associatedObject) : base(host, scriptContext)
		{
			this._associatedObject = associatedObject;
		}

		public AttributeMode Mode
		{
			get { return this._associatedObject.Mode; }
		}

		public bool IsEmpty
		{
			get { return this._associatedObject.IsEmpty; }
		}

		public SimplifiedWebPageScriptObject Page
		{
			get
			{
				// The page object comes from the attribute itself, separate from the settable
				// PageID. A null page gives null rather than an empty wrapper.
				var wp = this._associatedObject.Page;
				if ((wp != null))
				{
					return new SimplifiedWebPageScriptObject(Host, RealScriptContext, wp);
				}
				return null;
			}
		}

		public int ID
		{
			get { return this._associatedObject.ID; }
		}

		public int PageID
		{
			get { return this._associatedObject.PageID; }
			set { this._associatedObject.PageID = value; }
		}

		public string CategoryName
		{
			get { return this._associatedObject.CategoryName; }
			set { this._associatedObject.CategoryName = value; }
		}

		public string Name
		{
			get { return this._associatedObject.Name; }
			set { this._associatedObject.Name = value; }
		}

		public string Value
		{
			get { return this._associatedObject.Value; }
			set { this._associatedObject.Value = value; }
		}

		public bool Entail
		{
			get { return this._associatedObject.Entail; }
			set { this._associatedObject.Entail = value; }
		}

		public override string NameForScript
		{
			get { return string.Empty; }
		}

		public void Store()
		{
			// The store information comes from the context this wrapper was created with, not from
			// the calling script.
			this._associatedObject.Store(RealScriptContext.ContextStoreInformation);
		}

		public void Delete()
		{
			this._associatedObject.Delete(RealScriptContext.ContextStoreInformation);
		}
	}
}
