/*
 * Gives template managers access to the template project they were built for, and through that
 * project's TemplateProjectsManager to the primary and smart-object template projects. The two Is
 * properties compare project IDs, not references, so a different instance with the same ID still
 * counts as a match.
 */
using NorvoFen.RuntimeBusinessLogic.Code.Model;
using NorvoFen.RuntimeBusinessLogic.Code.Template.Entities;

namespace NorvoFen.RuntimeBusinessLogic.Code.Template.Managers
{
	/// <summary>
	/// Base class for TemplateManagers. 
	/// </summary>
	public abstract class TemplateManagerBase : ManagerBase
	{
		private readonly TemplateProject _templateProject;
		
		public TemplateManagerBase(TemplateProject templateProject)
		{
			_templateProject = templateProject;
		}

		public TemplateProject TemplateProject
		{
			get
			{
				return _templateProject;
			}
		}

		public TemplateProject SmartObjectTemplateProject
		{
			get
			{
				return _templateProject.TemplateProjectsManager.SmartObjectsTemplateProject;
			}
		}

		public TemplateProject PrimaryTemplateProject
		{
			get
			{
				return _templateProject.TemplateProjectsManager.PrimaryTemplateProject;
			}
		}

		public bool IsPrimaryTemplateProject
		{
			get
			{
				return _templateProject.ID == this.PrimaryTemplateProject.ID;
			}
		}

		public bool IsSmartObjectTemplateProject
		{
			get
			{
				return _templateProject.ID == this.SmartObjectTemplateProject.ID;
			}
		}
	}
}
