/*
 * Holds the name/value pairs a server command returned, one per name.
 */
using System.Collections.Generic;

namespace TordaLor.ClientRuntime
	{
  public class HostingCommandResult
    {
    public Dictionary<string, string> Result { get; set; }
    }
  }
