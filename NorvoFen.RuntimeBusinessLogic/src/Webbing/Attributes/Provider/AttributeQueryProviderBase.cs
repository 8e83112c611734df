/*
 * Sets the lookups every attribute provider must answer: global attribute by name, attribute on a
 * page by name, several names on one page, all rows with a name (optionally limited to a set of
 * pages), and Reset for any cached data. It also keeps the WebProject that subclasses use to reach
 * data.
 */
using System.Collections.Generic;
using NorvoFen.RuntimeBase.Model;
using NorvoFen.RuntimeBusinessLogic.Webbing.Pages;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Attributes.Provider
{
	abstract internal class AttributeQueryProviderBase
	{
		private readonly WebProject _webProject;

		abstract internal WebAttribute GetAttributeByName(string name);
		abstract internal WebAttribute GetAttributeByName(string name, WebPage page);
		abstract internal WebAttributeCollection GetNonInheritedAttributesByNames(ICollection<string> attributeNames, WebPage page);
		abstract internal void Reset();

		public abstract WebAttributeCollection GetAllAttributesWithName(string name);
		public abstract WebAttributeCollection GetAllAttributesWithName(IEnumerable<int> pageIDs, string name);
		
		protected AttributeQueryProviderBase(WebProject webProject)
		{
			_webProject = webProject;
		}

		protected WebProject WebProject
		{
			get { return _webProject; }
		}
	}
}
