/*
 * An event payload that carries a tab index and its page, both fixed at construction and
 * read-only, with no checks, so the page may be null.
 */
using System;
using System.Windows.Forms;

namespace NorvoFen.RuntimeGui.UI.Extended
{
	public class InitializeTabEventArgs : EventArgs
	{
		#region eface

		private readonly int _selectedIndex;
		private readonly TabPage _selectedTabPage;

		public InitializeTabEventArgs(int selectedIndex, TabPage selectedTabPage)
		{
			_selectedIndex = selectedIndex;
			_selectedTabPage = selectedTabPage;
		}

		public int SelectedIndex
		{
			get
			{
				return this._selectedIndex;
			}
		}

		public TabPage SelectedTabPage
		{
			get
			{
				return this._selectedTabPage;
			}
		}

		#endregion eface
	}
}
