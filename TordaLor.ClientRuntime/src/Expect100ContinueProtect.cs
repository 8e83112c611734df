/*
 * Runs a web call at most twice. If the first attempt fails with HTTP 417 Expectation Failed while
 * the process-wide ServicePointManager.Expect100Continue flag is on, it turns that flag off and
 * runs the call again. Any other WebException, a 417 with the flag already off, or a second
 * failure is rethrown. Exceptions of other types pass straight through, and a null delegate does
 * nothing.
 */
using System.Diagnostics;
using System.Net;

namespace TordaLor.ClientRuntime
  {
  internal static class Expect100ContinueProtect
    {
    public delegate void Expect100ContinueProtectDelegate();


    public static void DoExpect100ContinueProtect(Expect100ContinueProtectDelegate d1)
      {
      if (d1 != null)
        {
        int tryCount = 0;
        for (; ; )
          {
          tryCount++;
          try
            {
            d1();
            break;
            }
          catch (WebException ex)
            {
            Trace.TraceWarning("{0}. time caught web exception {1} (Status {2}).", tryCount, ex.Message, ex.Status);
            // Reached on the second failure of any kind, so the loop never runs more than two
            // attempts.
            if (tryCount > 1)
              {
              Trace.TraceWarning("Caught 417 for the {0}th time. canceling.", tryCount);
              throw;
              }

            HttpWebResponse r = ex.Response as HttpWebResponse;
            if (r != null && r.StatusCode == HttpStatusCode.ExpectationFailed)
              {
              Trace.TraceWarning("HTTP 417 returned.");
              if (ServicePointManager.Expect100Continue)
                {
                ServicePointManager.Expect100Continue = false;
                }
              else
                {
                throw;
                }
              }
            else
              {
              throw;
              }
            }
          }
        }
      }
    }
  }
