using System;
using System.Collections.Generic;
using System.IO;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using Ralvenor.EnterpriseLibrary.Common.IO;

namespace NorvoFen.RuntimeBusinessLogic.Code.Rendering.Core
{
	/// <summary>
	/// A class that helps to process template files.
	/// </summary>
	public class TemplateFileProcessorBase
	{
		#region Fields (2) 

		private readonly WebProject _webProject;
		/// <summary>
		/// Built on the first call to IsProcessableJob and never refreshed, so a later change to
		/// the global attribute is not seen by this instance.
		/// </summary>
		private List<string> _cacheForProcessableExtensions;

		#endregion Fields 

		#region Constructors (1) 

		/// <summary>
		/// Initializes a new instance of the <see cref="TemplateFileProcessorBase"/> class.
		/// </summary>
		/// <param name="webProject">The web project.</param>
		public TemplateFileProcessorBase(WebProject webProject)
		{
			_webProject = webProject;
		}

		#endregion Constructors 

		#region Methods (1) 

		/// <summary>
		/// Determines whether [is processable job].
		/// </summary>
		/// <param name="destinationFilePath">The destination file path.</param>
		/// <returns>
		/// <c>true</c> if [is processable job] [the specified destination file path]; otherwise, <c>false</c>.
		/// </returns>
		public bool IsProcessableJob(FileInfo destinationFilePath)
		{
			if (_cacheForProcessableExtensions == null)
			{
				// The attribute is a list of extensions separated by commas or semicolons, for
				// example ".css; .js" gives ".css" and ".js".
				string extensions = _webProject.AttributeManager.GetGlobalAttribute("processable-template-file-extensions");
				_cacheForProcessableExtensions = new List<string>();
				// When the attribute is missing or empty, only ".css" and ".html" are processed.
				if (String.IsNullOrEmpty(extensions))
				{
					_cacheForProcessableExtensions.Add(".css");
					_cacheForProcessableExtensions.Add(".html");
				}
				else
				{
					string[] splitted = extensions.Split(new char[] { ',', ';' });
					foreach (string temp in splitted)
					{
						// Only surrounding spaces are trimmed. Empty entries from a doubled
						// separator are kept, and case is not changed.
						_cacheForProcessableExtensions.Add(temp.Trim());
					}
				}
			}

			// The match is exact and case-sensitive on the extension with its dot, so ".CSS" does
			// not match ".css".
			if (_cacheForProcessableExtensions.Contains(destinationFilePath.Extension))
				return true;

			return false;
		}

		#endregion Methods 
	}
}
