using NorvoFen.RuntimeBusinessLogic.Template.Entities;

namespace NorvoFen.RuntimeBusinessLogic.Template.Base {
	/// <summary>
	/// A basic class to represent a template manager.
	/// </summary>
	public abstract class TemplateManagerBase {
		/// <summary>
		/// Set once by the constructor and never replaced, so every derived manager stays bound to
		/// the template project it was created for.
		/// </summary>
		private readonly TemplateProject _templateProject;

		/// <summary>
		/// Initializes a new instance of the <see cref="TemplateManagerBase"/> class.
		/// </summary>
		/// <param name="templateProject">The template project.</param>
		protected TemplateManagerBase(TemplateProject templateProject) {
			_templateProject = templateProject;
		}

		/// <summary>
		/// Gets the template project.
		/// </summary>
		/// <value>The template project.</value>
		protected TemplateProject TemplateProject {
			get { return _templateProject; }
		}

		/// <summary>
		/// Gets the smart object template project.
		/// </summary>
		/// <returns></returns>
		protected TemplateProject GetSmartObjectTemplateProject() {
			// Reaches the shared components' template through the projects manager, so this throws
			// when the project has no projects manager.
			return _templateProject.TemplateProjectsManager.GetSmartObjectsTemplateProject();
		}

		/// <summary>
		/// Gets a value indicating whether this instance is smart object template project.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is smart object template project; otherwise, <c>false</c>.
		/// </value>
		protected bool IsSmartObjectTemplateProject {
			get { return _templateProject.IsSmartObjectTemplateProject; }
		}
	}
}
