/*
 * Names a server command and the string parameters sent with it.
 */
using System.Collections.Generic;

namespace TordaLor.ClientRuntime
	{
  public class HostingCommandInformation
    {
    public string CommandName { get; set; }
    public Dictionary<string, string> Parameter { get; set; }
    }
  }
