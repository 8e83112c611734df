namespace NorvoFen.LegacyRuntimeBusinessLogic.Scripting.Dom.Web
{
	using System;
	using System.Runtime.InteropServices;
	using NorvoFen.LegacyRuntimeBusinessLogic.AppHost;
	using NorvoFen.LegacyRuntimeBusinessLogic.Webbing.Pages;


	/// <summary>
	/// The web project folder script object class.
	/// </summary>
	[ComVisible(true)]
	public class WebProjectFolderScriptObject : WebPageScriptObject
	{
		/// <summary>
		/// Kept with its folder type so folder-only members can be read without a cast; it holds
		/// the same object the base class stores.
		/// </summary>
		private readonly WebProjectFolder _associatedObject;

		/// <summary>
		/// Initializes a new instance of the WebProjectFolderScriptObject type.
		/// </summary>
		public WebProjectFolderScriptObject(
			IRuntimeBusinessLogicHost host,
			ScriptContext scriptContext,
			WebProjectFolder associatedObject
			)
			: base(host, scriptContext, associatedObject)
		{
			this._associatedObject = associatedObject;
		}

		/// <summary>
		/// Gets the name of the script object to be used in the template.
		/// </summary>
		public override string NameForScript
		{
			// Only the main script name changes; the alternative name "CurrentItem" comes from the
			// base class unchanged.
			get { return "CurrentProjectFolder"; }
		}

		/// <summary>
		/// Gets the parent project folder. 
		/// If no parent project folder is assigned to script, null is returned.
		/// </summary>
		public override WebProjectFolderScriptObject ProjectFolder
		{
			get
			{
				// A folder is its own project folder, so this returns itself, never a simplified
				// wrapper, and is never null.
				return this;
			}
		}

		/// <summary>
		/// Gets the date at which the page was built the last time
		/// </summary>
		/// <value>The build date.</value>
		public DateTime BuildDate
		{
			get { return this._associatedObject.BuildDate; }
		}

		/// <summary>
		/// Gets the date at which the page was published
		/// </summary>
		/// <value>The publish date.</value>
		public DateTime PublishDate
		{
			get { return this._associatedObject.PublishDate; }
		}

		/// <summary>
		/// Gets the bad URL address.
		/// </summary>
		/// <value>The bad URL address.</value>
		public string BadUrlAddress
		{
			get { return this._associatedObject.BadUrlAddress; }
		}

		/// <summary>
		/// Gets the bad URL target.
		/// </summary>
		/// <value>The bad URL target.</value>
		public string BadUrlTarget
		{
			get { return this._associatedObject.BadUrlTarget; }
		}

		/// <summary>
		/// Gets a value indicating whether the absolute URL is set to nofollow on the current project folder.
		/// </summary>
		public bool BadUrlNoFollow
		{
			get { return this._associatedObject.BadUrlNoFollow; }
		}

		/// <summary>
		/// Gets the associated object.
		/// </summary>
		/// <value>The associated object.</value>
		internal WebProjectFolder AssociatedObject
		{
			get { return this._associatedObject; }
		}
	}
}
