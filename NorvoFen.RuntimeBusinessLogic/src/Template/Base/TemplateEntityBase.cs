using NorvoFen.RuntimeBusinessLogic.Template.Entities;

namespace NorvoFen.RuntimeBusinessLogic.Template.Base
{
    /// <summary>
    /// This is the base class of a template that has a backward reference to the template project.
    /// </summary>
    public abstract class TemplateEntityBase : TemplateObjectBase
    {
        #region Class private

        /// <summary>
        /// The backward reference to a template project.
        /// </summary>
        private readonly TemplateProject _templateProject;

        #endregion Class private 

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TemplateEntityBase"/> class.
        /// </summary>
        /// <param name="templateProject">
        /// The template project.
        /// </param>
        protected TemplateEntityBase(TemplateProject templateProject)
        {
            // The reference is stored as given. It is not checked for null here.
            _templateProject = templateProject;
        }

        #endregion Constructor

        #region Public properties

        /// <summary>
        /// Only derived templates can reach the owning project. It is not exposed publicly.
        /// </summary>
        protected TemplateProject TemplateProject
        {
            get { return _templateProject; }
        }

        #endregion Public properties
    }
}
