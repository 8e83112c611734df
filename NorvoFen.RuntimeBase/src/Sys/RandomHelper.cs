/*
 * Produces non-cryptographic numbers from the shared Random: a non-negative int, and a long made
 * of the current tick count plus such an int.
 */
using System;

namespace NorvoFen.RuntimeBase.Sys;

public static class RandomHelper
{
    public static long GetNextRandomNumberLong()
    {
        var ticks = DateTime.Now.Ticks;
        long add = Random.Shared.Next();
        var result = ticks + add;
        return result;
    }

    public static int GetNextRandomNumberInt()
    {
        var result = Random.Shared.Next();
        return result;
    }
}
