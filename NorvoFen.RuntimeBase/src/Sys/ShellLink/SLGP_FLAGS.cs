/*
 * Bit-flag enum whose members are distinct single bits, so they combine with bitwise OR.
 */
using System;

namespace NorvoFen.RuntimeBase.Sys.ShellLink;

[Flags]
public enum SLGP_FLAGS
{
    SLGP_SHORTPATH = 0x1,
    SLGP_UNCPRIORITY = 0x2,
    SLGP_RAWPATH = 0x4
}
