// The project's own hand-over point of the legacy logic to its GUI: the build sets the GUI services and log target here while it runs.
using NorvoFen.CommonInterfaces;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Gui
{
	public sealed class GuiAbstractor
	{
		private GuiAbstractor()
		{
		}

		public static GuiAbstractor Current { get; } = new GuiAbstractor();

		/// <summary>
		/// Null until the host or a build sets it.
		/// </summary>
		public IGuiServices Services { get; set; }

		public ILogTarget LogTarget { get; set; }
	}
}
