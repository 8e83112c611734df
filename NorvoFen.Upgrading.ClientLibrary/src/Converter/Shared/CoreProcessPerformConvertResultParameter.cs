/*
 * Holds the outcome of a conversion run as plain settable properties: flags for cancellation and
 * for a wanted build or rebuild, messages grouped by severity, exceptions, and project paths.
 */
using System;

namespace NorvoFen.Upgrading.ClientLibrary.Converter.Shared
{
    internal sealed class CoreProcessPerformConvertResultParameter
    {
        public bool Cancelled { get; set; }
        public bool WantBuild { get; set; }
        public bool WantRebuild { get; set; }

        /// <remarks>
        /// In case of error: invariant temporary location to help debugging
        /// </remarks>
        public string TemporaryProjectOnErrorFolderPath { get; set; }

        public string[] AdditionalFilesToSendDuringProjectReporting { get; set; }

        /// <summary>
        /// No property has an initializer, so every array starts out null rather than empty and
        /// readers must check for null.
        /// </summary>
        public string[] Errors { get; set; }
        public Exception[] Exceptions { get; set; }

        public Exception[] IgnoredValidationExceptions { get; set; }
        public string[] Warnings { get; set; }
        public string[] Infos { get; set; }
        public string ProjectBasePath { get; set; }
        public string OriginalSourceProjectBasePath { get; set; }
    }
}
