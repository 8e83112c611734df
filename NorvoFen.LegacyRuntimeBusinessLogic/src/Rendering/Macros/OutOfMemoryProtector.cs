/*
 * Runs a delegate and, on its first OutOfMemoryException, forces a garbage collection and runs it
 * once more; a second such exception is rethrown, so the delegate runs at most twice.
 */
using System;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Rendering.Macros
{
  public static class OutOfMemoryProtector
  {
    public static void Protect(ProtectOutOfMemoryDelegate del)
    {
      if (del == null)
      {
        throw new ArgumentNullException("del");
      }
      int count = 0;
      while (true)
      {
        try
        {
          del();
        }
        catch (OutOfMemoryException)
        {
          if (count <= 0)
          {
            count++;
            GC.Collect();
            continue;
          }
          throw;
        }
        break;
      }
    }
  }
}
