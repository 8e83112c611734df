/*
 * Carries an asset file name, a proposed output file name, and a versioning version to event
 * handlers. Handlers read the inputs and may replace the proposed name through Result.
 */
using System;

using NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.Assets
{
    public class NeedDecorateAssetOutputFileNameEventArgs : EventArgs
    {
        private readonly string _fileName;
        /// <summary>
        /// Starts as the proposed result passed to the constructor and stays unchanged unless a
        /// handler assigns Result.
        /// </summary>
        private string _result;
        private readonly VersioningVersion _versioningVersion;

        public NeedDecorateAssetOutputFileNameEventArgs(string fileName, string proposedResult,
                                                        VersioningVersion versioningVersion)
            : base()
        {
            _fileName = fileName;
            _result = proposedResult;
            _versioningVersion = versioningVersion;
        }

        public string FileName
        {
            get { return _fileName; }
        }

        /// <summary>
        /// The only writable property, so whoever raises the event reads it back after the handlers
        /// run to get the final name.
        /// </summary>
        public string Result
        {
            get { return _result; }
            set { _result = value; }
        }

        public VersioningVersion VersioningVersion
        {
            get { return _versioningVersion; }
        }
    }
}
