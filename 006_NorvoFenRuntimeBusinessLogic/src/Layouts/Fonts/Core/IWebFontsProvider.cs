using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Google;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Core;

/// <summary>
/// Supplies the full list of available web fonts.
/// </summary>
public interface IWebFontsProvider
{
    IEnumerable<GoogleFontModel> AllFonts { get; }
}
