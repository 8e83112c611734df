/*
 * Hides the split between the 32-bit and 64-bit parse interfaces behind one set of methods. The
 * constructor casts the given COM object to just one of them, chosen by pointer size, so exactly
 * one field is non-null for the object's lifetime. Every method then forwards its arguments
 * unchanged to whichever field is set. SlimScriptEngine builds one wrapper per engine. It calls
 * InitNew once before attaching its site, ParseScriptText for each run, and ReleaseComObject when
 * disposing.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using EXCEPINFO = System.Runtime.InteropServices.ComTypes.EXCEPINFO;

namespace NorvoFen.SuperSlimScriptingEngine.Infrastructure
{
    internal class ActiveScriptParseWrapper
    {
        private readonly IActiveScriptParse32 _asp32;
        private readonly IActiveScriptParse64 _asp64;

        internal ActiveScriptParseWrapper(object comObject)
        {
            // IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one. The cast throws if the
            // object lacks the interface for that size, so a half-built wrapper never exists.
            if (IntPtr.Size == 4)
            {
                _asp32 = (IActiveScriptParse32)comObject;
            }
            else
            {
                _asp64 = (IActiveScriptParse64)comObject;
            }
        }

        internal void ReleaseComObject()
        {
            // Releases the wrapper reference behind whichever interface was chosen at
            // construction.
            if (_asp32 != null)
            {
                Marshal.ReleaseComObject(_asp32);
            }
            else
            {
                Marshal.ReleaseComObject(_asp64);
            }
        }

        internal void InitNew()
        {
            if (_asp32 != null)
            {
                _asp32.InitNew();
            }
            else
            {
                _asp64.InitNew();
            }
        }

        internal void ParseScriptText(string code,
            string itemName,
            [MarshalAs(UnmanagedType.IUnknown)] object context,
            string delimiter,
            IntPtr sourceContextCookie,
            uint startingLineNumber,
            ScriptText flags,
            IntPtr result,
            out EXCEPINFO exceptionInfo)
        {
            if (_asp32 != null)
            {
                // The out EXCEPINFO comes straight from the engine, and the result pointer is
                // passed through as given.
                _asp32.ParseScriptText(code,itemName,context,delimiter,sourceContextCookie,startingLineNumber,flags,result,out exceptionInfo);
            }
            else
            {
                _asp64.ParseScriptText(code, itemName, context, delimiter, sourceContextCookie, startingLineNumber, flags, result, out exceptionInfo);
            }

        }

        /// <summary>
        /// Forwards the scriptlet to the chosen interface; the name the engine settles on comes
        /// back through name.
        /// </summary>
        internal void AddScriptlet(string defaultName, string code, string itemName, string subItemName,
            string eventName, string delimiter, IntPtr sourceContextCookie, uint startingLineNumber, ScriptText flags,
            out string name, out EXCEPINFO exceptionInfo)
        {
            if (_asp32 != null)
            {
                _asp32.AddScriptlet(defaultName, code, itemName, subItemName, eventName, delimiter, sourceContextCookie,
                    startingLineNumber, flags, out name, out exceptionInfo);
            }
            else
            {
                _asp64.AddScriptlet(defaultName, code, itemName, subItemName, eventName, delimiter,
                    sourceContextCookie,
                    startingLineNumber, flags, out name, out exceptionInfo);
            }
        }

    }
}
