using System.Collections.Generic;
using System.Diagnostics;

namespace NorvoFen.RuntimeBusinessLogic.Shop.Models.OptionValues;

/// <summary>
/// Eine Definition aus „option-values.json“; fehlende Zahlen werden 0, fehlende Flags false, eine
/// fehlende Art wird SingleLine.
/// </summary>
[DebuggerDisplay("Key = {Key}, default = {DefaultValue}")]
public sealed class ShopOptionValueInfo
{
    /// <summary>
    /// Ist das Feld auf der automatischen Stil-Eigenschaften-/Feld-Liste sichtbar?
    /// </summary>
    public bool VisibleInAutomaticPropertyGrid { get; set; }

    /// <summary>
    /// Die Kategorie des Wertes.
    /// </summary>
    public ShopOptionValueInfoCategory Category { get; set; }
    
    /// <summary>
    /// Eindeutiger Schlüssel für den Wert
    /// </summary>
    public string Key { get; set; }
    
    /// <summary>
    /// Die Art der Eingabe des Wertes.
    /// </summary>
    public ShopOptionValueKind Kind { get; set; }

    /// <summary>
    /// Typischerweise bei einzeiliger Eingabe der Platzhalter.
    /// </summary>
    public string Placeholder { get; set; }

    /// <summary>
    /// Die Beschreibung des Schlüssels.
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// Der Standardwert.
    /// </summary>
    public string DefaultValue { get; set; }
   
    /// <summary>
    /// Gibt nur zur ShopOptionValueKind.DropDown-Elementen die Anzeigen und Ausgabe-Werte
    /// </summary>
    public ShopOptionValueDropDownValue[] DropDownValues { get; set; }
    
    /// <summary>
    /// Der kleinstmögliche Wert bei <see cref="ShopOptionValueKind.IntNumber" />
    /// </summary>
    public int MinIntValue { get; set; }

    /// <summary>
    /// Der grösstmögliche Wert bei <see cref="ShopOptionValueKind.IntNumber"/>
    /// </summary>
    public int MaxIntValue { get; set; }
    
    /// <summary>
    /// Optionale Regeln zur Prüfung des Wertes.
    /// </summary>
    public ShopOptionValueValidation Validation { get; set; }

    /// <summary>
    /// Darf der Wert Skript-Anweisungen enthalten?
    /// </summary>
    public bool CanContainNorvoFenScripting { get; set; }
}

public sealed class ShopOptionValueInfoCategory
{
    public string Id { get; set; }
    
    public string Name { get; set; }
}

/// <summary>
/// Null when the JSON entry has no "validation".
/// </summary>
public sealed class ShopOptionValueValidation
{
    /// <summary>
    /// Muss eine Antwort angegeben werden?
    /// </summary>
    public bool Required { get; set; }
    
    /// <summary>
    /// Ist eine Antwort nur dann nötig, falls ein anderes Feld einen bestimmten Wert hat?
    /// </summary>
    public ShopOptionValueValidationRequiredIfField RequiredIfField { get; set; }
}

public sealed class ShopOptionValueDropDownValue
{
    /// <summary>
    /// Der technische Wert, z.B. arial 
    /// </summary>
    public string Key { get; set; }
    
    /// <summary>
    /// Der sichtbare Name im Drop-Down, z.B. „Arial Schriftart“
    /// </summary>
    public string Value { get; set; }
    
    /// <summary>
    /// Falls back to Key when Value is empty or only whitespace, and never returns null.
    /// </summary>
    public override string ToString() => (string.IsNullOrWhiteSpace(this.Value) ? this.Key : this.Value) ?? string.Empty;
}

public sealed class ShopOptionValueValidationRequiredIfField
{
    /// <summary>
    /// Der Schlüssel des anderen Feldes.
    /// </summary>
    public string Key { get; set; }
    
    /// <summary>
    /// Der Wert des Schlüssels des anderen Feldes.
    /// </summary>
    public string Value { get; set; }
}

/// <summary>
/// Hält alle geladenen Schlüssel und den Stil; beides wird beim ersten Laden angelegt.
/// </summary>
public sealed class ShopOptionValueInformations
{
    public List<ShopOptionValueInfo> AllKeys { get; set; }
    
    public ShopIntegrationsStyle Style { get; set; }
}
