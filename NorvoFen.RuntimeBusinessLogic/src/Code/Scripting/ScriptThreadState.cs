/*
 * Script thread states with implicit values, NotInScript 0 and Running 1, so inserting a member
 * between them renumbers Running.
 */
using NorvoFen.RuntimeBase.Code.Localization;
using NorvoFen.RuntimeBase.Code.Scripting;
using NorvoFen.RuntimeBase.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing.Entities;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Code.Scripting
{
    internal enum ScriptThreadState : uint
    {
        NotInScript,
        Running
    }
}
