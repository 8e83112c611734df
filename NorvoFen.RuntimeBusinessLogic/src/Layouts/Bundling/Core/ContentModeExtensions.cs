using System.Collections.Generic;

namespace NorvoFen.RuntimeBusinessLogic.Layouts.Bundling.Core;

public static class ContentModeExtensions
{
    /// <summary>
    /// The single modes that a mode holds: All gives Css and JavaScript.
    /// </summary>
    public static List<ContentMode> GetEffectives(this ContentMode contentMode)
    {
        var result = new List<ContentMode>();
        if ((contentMode & ContentMode.Css) != 0) result.Add(ContentMode.Css);
        if ((contentMode & ContentMode.JavaScript) != 0) result.Add(ContentMode.JavaScript);
        return result;
    }
}
