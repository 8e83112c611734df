/*
 * A flags enum in which All (3) is Pages (1) and PageItems (2) combined.
 */
using System;

namespace NorvoFen.LegacyRuntimeBusinessLogic.BuildPublish.Build
{
    [Flags]
    public enum CheckAndSetVisibilityMode
    {
        Pages = 1,
        PageItems = 2,
        All = 3
    }
}
