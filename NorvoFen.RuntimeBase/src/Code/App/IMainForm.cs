using System.Windows.Forms;

namespace NorvoFen.RuntimeBase.Code.App {
	/// <summary>
	/// Something that we'd expect the application's MainForm to implement
	/// </summary>
	public interface IMainForm : IWin32Window {
		/// <summary>
		/// Called by shared code to let the main window refresh its controls.
		/// </summary>
		void UpdateUI();
	}
}
