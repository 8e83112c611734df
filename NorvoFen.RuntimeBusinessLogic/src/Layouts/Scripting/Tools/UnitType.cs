/*
 * Measurement units numbered from 1, so default(UnitType), value 0, names no member; Percentage is
 * 8.
 */
namespace NorvoFen.RuntimeBusinessLogic.Layouts.Scripting.Tools;

public enum UnitType
{
    None = 1,

    Pixel = 2,

    Point = 3,

    Pica = 4,

    Inch = 5,

    Mm = 6,

    Cm = 7,

    Percentage = 8,

    Em = 9,

    Ex = 10,

    Deg = 11
}
