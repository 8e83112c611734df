/*
 * Bit flags for handling script text, each a single bit; IsVisible | IsExpression is 34. The
 * values are explicit, so reordering members does not change them.
 */
using System;
using System.Xml;
using System.Runtime.Serialization.Formatters.Binary;
using NorvoFen.RuntimeBusinessLogic.Properties;
using NorvoFen.RuntimeBase.Code.Scripting;
using XmlDocument = NorvoFen.RuntimeBase.Code.Xml.XmlDocument;

namespace NorvoFen.RuntimeBusinessLogic.Code.Scripting
{
    [Flags]
    internal enum ScriptText : uint
    {
        None = 0,
        DelayExecution = 1,
        IsVisible = 2,
        IsExpression = 32,
        IsPersistent = 64,
        HostManageSource = 128
    }
}
