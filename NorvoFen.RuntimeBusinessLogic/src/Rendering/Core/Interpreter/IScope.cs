/*
 * Describes a named interpreter scope with a list of string-pair shortcuts and a render library
 * script object.
 */
using System;
using System.Collections.Generic;
using Ralvenor.VoyagerLibrary.Common.Collections;
using NorvoFen.RuntimeBusinessLogic.Scripting.Dom.Rendering;

namespace NorvoFen.RuntimeBusinessLogic.Rendering.Core.Interpreter
    {
    public interface IScope
        {
        String Name { get; }

        IList<MyTuple<String, String>> ShortCuts { get; }

        RenderLibraryScriptObject Library { get; }
        }


    } // ns
