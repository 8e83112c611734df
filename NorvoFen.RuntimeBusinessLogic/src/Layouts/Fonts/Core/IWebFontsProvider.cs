using System.Collections.Generic;
using NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Google;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Fonts.Core;

/// <summary>
/// Supplies the full list of available web fonts, and calls the backend server that serves them
/// (the render jobs download the font files through it).
/// </summary>
public interface IWebFontsProvider : IBackendServerCaller
{
    IEnumerable<GoogleFontModel> AllFonts { get; }
}
