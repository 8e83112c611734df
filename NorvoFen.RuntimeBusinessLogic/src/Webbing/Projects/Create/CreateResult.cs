/*
 * Carries the result of creating a project: the path of its file or folder, set only within this
 * assembly.
 */
namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects.Create
{
    #region Using Directives

    using System;

    #endregion

    /// <summary>
    /// Herausgegebenes Ergebnis beim Projekt-Anlegen
    /// </summary>
    public class CreateResult
    {
        #region Properties

        public String ProjectFileOrFolderPath { get; internal set; }

        #endregion
    }
}
