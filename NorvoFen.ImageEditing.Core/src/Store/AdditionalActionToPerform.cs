/*
 * Pairs an operation with a delegate that replay runs in place of that operation's own replay.
 */
using System;
using System.Drawing;
using NorvoFen.ImageEditing.Core.ImageOperations;

namespace NorvoFen.ImageEditing.Core.Store
{
  public class AdditionalActionToPerform
  {
    public BaseImageOperation Operation { get; set; }

    public Func<Image, Image> Action { get; set; }
  }
}
