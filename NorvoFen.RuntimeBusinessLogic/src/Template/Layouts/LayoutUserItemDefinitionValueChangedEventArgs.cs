/*
 * Carries no data beyond EventArgs, so raising it only signals that the change happened.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts
{
	public class LayoutUserItemDefinitionValueChangedEventArgs : EventArgs
	{
		public LayoutUserItemDefinitionValueChangedEventArgs()
			: base()
		{
		}
	}
}
