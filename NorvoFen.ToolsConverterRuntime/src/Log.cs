/*
 * Exposes an NLog logger through a static property that calls LogManager.GetCurrentClassLogger on
 * each access.
 */
using NLog;

namespace NorvoFen.ToolsConverterRuntime.Tools
{
  public static class Log
  {
    public static Logger Instance => LogManager.GetCurrentClassLogger();
  }
}
