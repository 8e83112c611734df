/*
 * Declares a contract that implementers fill in, with setup and shutdown calls plus a Run call
 * that turns a convert input parameter into a result.
 */
using System;

namespace NorvoFen.Upgrading.ClientLibrary.Converter.Core
{
    using Information;

    public interface IClientInternalCommunication
    {
        void InitializeFromClientLibrary();

        void ShutDownFromClientLibrary();

        PerformConvertResultParameter Run(PerformConvertInputParameter input, bool forwardExceptions);
    }
}
