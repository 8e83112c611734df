using System;
using System.Data;

using NorvoFen.RuntimeBase.Code.Model ;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Pages
{
	/// <summary>
	/// Represents a WebPage interface
	/// </summary>
	public interface IWebPage : IEmpty
	{
		/// <summary>
		/// Gets the parent WebProject
		/// </summary>
		WebProject WebProject { get; }
		/// <summary>
		/// Gets the WebPage's ID
		/// </summary>
		int ID { get; }
		/// <summary>
		/// Gets the WebPage's order position
		/// </summary>
		int OrderPosition { get; }
		/// <summary>
		/// Gets the WebPage's type
		/// </summary>
		PageType Type { get; }
		/// <summary>
		/// Gets a value indicating whether this WebPage is active
		/// </summary>
		bool IsActive { get; }
		/// <summary>
		/// Gets a value indicating whether this WebPage is visible in the publishing site's navigation
		/// </summary>
		bool IsVisible { get; }
		/// <summary>
		/// Gets a value indicating whether this page has an URL of its own
		/// </summary>
		/// <remarks>Implementation detail: Pages have URLs, project folders do not.</remarks>
		bool HasUrl { get; }
		/// <summary>
		/// Gets the WebPage's name
		/// </summary>
		string Name { get; }
		
		/// <summary>
		/// Loads a WebPage from a database table row
		/// </summary>
		/// <param name="row">The database table row</param>
		void Load (DataRow row) ;
	}
}
