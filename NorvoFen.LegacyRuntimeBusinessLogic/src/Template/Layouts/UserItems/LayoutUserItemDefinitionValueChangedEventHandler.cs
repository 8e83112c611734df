namespace NorvoFen.LegacyRuntimeBusinessLogic.Template.Layouts.UserItems;

/// <summary>
/// Delegate for change events of layout user items.
/// </summary>
public delegate void LayoutUserItemDefinitionValueChangedEventHandler(object sender, LayoutUserItemDefinitionValueChangedEventArgs args);
