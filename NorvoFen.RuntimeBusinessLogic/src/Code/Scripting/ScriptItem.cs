/*
 * Bit flags describing a named script item. Each value is a power of two, so flags combine; for
 * example, IsVisible | GlobalMembers gives 10.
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
    internal enum ScriptItem : uint
    {
        None = 0,
        IsVisible = 2,
        IsSource = 4,
        GlobalMembers = 8,
        IsPersistent = 64,
        CodeOnly = 512,
        NoCode = 1024
    }
}
