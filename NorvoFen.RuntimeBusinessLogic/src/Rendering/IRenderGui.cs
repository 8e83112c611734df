/*
 * Extends a progress log target with a write-only page total and an IncPage call for counting
 * pages.
 */
#region using

using System;
using NorvoFen.CommonInterfaces;
using NorvoFen.RuntimeBase.Logging;
using Ralvenor.VoyagerLibrary.Common;

#endregion

namespace NorvoFen.RuntimeBusinessLogic.Rendering
    {
    public interface IRenderGui: IProgressLogTarget
        {

        Int32 PageCount
            {
            set;
            }

        void IncPage();
        }
    }
