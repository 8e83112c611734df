/*
 * Combinable anchor bits Top 1, Bottom 2, Left 4 and Right 8, with None as 0.
 */
using System;



namespace NorvoFen.RuntimeBusinessLogic.Layouts.Styles.Definitions.FieldDefinitions.Core;

[Flags]
public enum FieldLayoutAnchorStyles
{
    None = 0,
    Top = 1,
    Bottom = 2,
    Left = 4,
    Right = 8
}
