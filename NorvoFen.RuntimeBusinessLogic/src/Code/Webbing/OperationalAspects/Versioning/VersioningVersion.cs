/*
 * COM-visible version selector; COM clients see the numbers, so reordering members changes the
 * values they receive.
 */
using System.Runtime.InteropServices;
using NorvoFen.RuntimeBusinessLogic.Code.Webbing;

namespace NorvoFen.RuntimeBusinessLogic.Code.Webbing.OperationalAspects.Versioning
{
    [ComVisible( true )]
    public enum VersioningVersion
    {
        UnknownVersion,    // 0
        CurrentVersion,    // 1
        LatestVersion,     // 2
        DiscreteVersion, // 3
        AllVersions        // 4
    }    
}
