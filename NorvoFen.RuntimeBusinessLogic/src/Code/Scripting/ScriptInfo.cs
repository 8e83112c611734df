/*
 * Bit flags selecting what to return about a named item; IUnknown | ITypeInfo is 3 and asks for
 * both.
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
    internal enum ScriptInfo : uint
    {
        None = 0,
        IUnknown = 1,
        ITypeInfo = 2
    }
}
