/*
 * Abstract base for providers that look up the web attributes of one web project; the constructor
 * stores the project, and subclasses reach it through the protected WebProject property.
 * Subclasses supply project-level and page-level lookup by name, a batch lookup of a page's own
 * attributes by several names, and Reset.
 */
using System.Collections.Generic;
using Zeta.EnterpriseLibrary.Data;
using Zeta.EnterpriseLibrary.Data.Base;
using Zeta.EnterpriseLibrary.Data.Caching;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Attributes.Provider
{
	abstract class AttributeQueryProviderBase
	{
		#region Fields (1) 

		private readonly WebProject _webProject;

		#endregion Fields 


		#region Constructors (1) 

		public AttributeQueryProviderBase(WebProject webProject)
		{
			this._webProject = webProject;
		}

		#endregion Constructors 

		#region Properties (1) 


		protected WebProject WebProject 
		{
			get { return this._webProject; }
		}


		#endregion Properties 


		#region Methods (3) 


		// Internal Methods (3) 

		internal abstract WebAttribute GetAttributeByName(string name);

		internal abstract WebAttribute GetAttributeByName(string name, WebPage page);

		internal abstract WebAttributeCollection GetNonInheritedAttributesByNames(ICollection<string> attributeNames, WebPage page);

		internal abstract void Reset();

		#endregion Methods 


	}
}
