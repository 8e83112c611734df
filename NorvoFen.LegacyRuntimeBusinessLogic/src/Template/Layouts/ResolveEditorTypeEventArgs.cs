using System;
using NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.Configuration;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts
{
	/// <summary>
	/// Asks the application for the editor, value type and type converter of a layout configuration item.
	/// </summary>
	public class ResolveEditorTypeEventArgs : EventArgs
	{
		public ResolveEditorTypeEventArgs(LayoutConfigurationItem layoutItem)
		{
			LayoutItem = layoutItem;
		}

		public LayoutConfigurationItem LayoutItem { get; private set; }

		public Type EditorType { get; set; }

		public Type Type { get; set; }

		public Type TypeConverter { get; set; }
	}
}
