/*
 * Two edit Enter modes named after the HTML tags BR (0) and P (1).
 */
using NorvoFen.RuntimeBase.Localization;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Settings
{
    public enum WebBrowserEditEnterMode
    {
        BR = 0,
        P = 1
    }
}
