/*
 * Event data through which a handler reports whether a web project may be opened.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects
{


public class WebProjectCheckOpenEventArgs : EventArgs
{
  public bool Success { internal get; set; }
}


}
