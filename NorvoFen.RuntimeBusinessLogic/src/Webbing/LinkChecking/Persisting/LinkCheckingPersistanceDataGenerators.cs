/*
 * Identifiers naming which program generated link checking persistence data: the main program or
 * the task bar buddy.
 */
using System.Collections.Concurrent;
using NorvoFen.RuntimeBase.Localization;
using NorvoFen.RuntimeBusinessLogic.Persistance;
using NorvoFen.RuntimeBusinessLogic.Webbing.Misc;
using NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.LinkChecking.Persisting
{
    public static class LinkCheckingPersistanceDataGenerators
    {
        public const string MainProgram = "zp-main";
        public const string TaskBarBuddy = "tbb";
    }
}
