// The project's own event data of a changed layout user item value: the item and the value it had before.
using System;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.UserItems
{
	public class LayoutUserItemDefinitionValueChangedEventArgs : EventArgs
	{
		public LayoutUserItemDefinitionValueChangedEventArgs(LayoutUserItemDefinition item, object previousValue)
		{
			Item = item;
			PreviousValue = previousValue;
		}

		public LayoutUserItemDefinition Item { get; }

		public object PreviousValue { get; }
	}
}
