using System.Runtime.InteropServices;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Projects;
using NorvoFen.RuntimeBusinessLogic.Code.Gui;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.FileServices;
using NorvoFen.RuntimeBusinessLogic.Code.Rendering;
using NorvoFen.PlugInConnector;
using NorvoFen.RuntimeBusinessLogic.Code.Model;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Managers
{
	/// <summary>
	/// Manager-Basisklasse.
	/// </summary>
	[ComVisible(true)]
	public class WebManagerBase : ManagerBase
	{
		#region Fields (1)

			/// <summary>
			/// Set once in the constructor and never replaced. Every derived manager works against
			/// this single project.
			/// </summary>
			private readonly WebProject _webProject;

		#endregion Fields 

		#region Constructors (1)

			/// <summary>
			/// Initializes a new instance of the <see cref="WebManagerBase"/> class.
			/// </summary>
			/// <param name="webProject">The web project.</param>
			public WebManagerBase(WebProject webProject)
			{
				_webProject = webProject;
			}

		#endregion Constructors 

		#region Properties (4)

			/// <summary>
			/// Die WebApplikation
			/// </summary>
			public WebProject WebProject
			{
				get { return _webProject; }
			}

			/// <summary>
			/// Gets or sets the GUI services.
			/// </summary>
			/// <value>
			/// The GUI services.
			/// </value>
			public IGuiServices GuiServices
			{
				// These service hooks are auto-properties with no default. They stay null until
				// the owner assigns them, so callers must allow for null.
				get;
				set;
			}

			/// <summary>
			/// Gets or sets the render GUI.
			/// </summary>
			/// <value>
			/// The render GUI.
			/// </value>
			public IRenderGui RenderGui
			{
				get;
				set;
			}

			/// <summary>
			/// Gets or sets the plug in host.
			/// </summary>
			/// <value>
			/// The plug in host.
			/// </value>
			public IPlugInHost PlugInHost
			{
				get;
				set;
			}

		#endregion Properties 
	}
}
