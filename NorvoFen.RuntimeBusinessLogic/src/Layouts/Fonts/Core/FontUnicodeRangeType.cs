/*
 * Unicode subsets for fonts with fixed values 0 to 7; each extended variant comes right before its
 * base script, and Latin is last.
 */
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Google;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Local;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Core;

public enum FontUnicodeRangeType
{
    CyrillicExt = 0,

    Cyrillic = 1,

    GreekExt = 2,

    Greek = 3,

    Hebrew = 4,

    Vietnamese = 5,

    LatinExt = 6,

    Latin = 7
}
