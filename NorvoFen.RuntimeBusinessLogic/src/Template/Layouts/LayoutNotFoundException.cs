using System;
using System.Runtime.Serialization;
using NorvoFen.RuntimeBusinessLogic.Properties;

namespace NorvoFen.RuntimeBusinessLogic.Template.Layouts
{
  /// <summary>
  /// Exception thrown when a layout was not found.
  /// </summary>
  [Serializable]
  public class LayoutNotFoundException : Exception
  {
    private readonly string _layoutName;

    /// <summary>
    /// Initializes a new instance of the class
    /// </summary>
    /// <param name="cloneFrom">Parent object. When set, all the properties of the parent are copied.</param>
    public LayoutNotFoundException(LayoutNotFoundException cloneFrom)
      : base(cloneFrom.Message, cloneFrom)
    {
      // The clone's base message is the source's already-formatted Message, and the source becomes
      // InnerException. A null cloneFrom fails in the base call before this line runs.
      _layoutName = cloneFrom.LayoutName;
      WebProject = cloneFrom.WebProject;
    }

    /// <summary>
    /// Initializes a new instance of the class
    /// </summary>
    /// <param name="layoutName">Name of that caused the exception</param>
    public LayoutNotFoundException(string layoutName)
    {
      // With no message given, an empty or null name makes Message fall back to the default
      // exception text.
      _layoutName = layoutName;
    }

    /// <summary>
    /// Initializes a new instance of the class
    /// </summary>
    /// <param name="layoutName">Name of that caused the exception</param>
    /// <param name="message">Message that describes the error (in addition to the message that is formed by the exception class itself.</param>
    public LayoutNotFoundException(string layoutName, string message)
      : base(message)
    {
      _layoutName = layoutName;
    }

    /// <summary>
    /// Initializes a new instance of the class
    /// </summary>
    /// <param name="layoutName">Name of that caused the exception</param>
    /// <param name="message">Message that describes the error (in addition to the message that is formed by the exception class itself.</param>
    /// <param name="inner">The exception that is the cause of the current exception</param>
    public LayoutNotFoundException(string layoutName, string message, Exception inner)
      : base(message, inner)
    {
      _layoutName = layoutName;
    }

    /// <summary>
    /// Initializes a new instance of the class
    /// </summary>
    protected LayoutNotFoundException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }

    /// <summary>
    /// Name of the layout that was not found
    /// </summary>
    public string LayoutName
    {
      get
      {
        return _layoutName;
      }
    }

    /// <summary>
    /// The web project in which this exception was thrown.
    /// </summary>
    /// <remarks>
    /// May be null.
    /// </remarks>
    public object WebProject { get; internal set; }

    /// <summary>
    /// Error message
    /// </summary>
    public override string Message
    {
      get
      {
        // A non-empty layout name takes precedence, so any message passed to a constructor is
        // hidden here and only reachable through base.Message.
        if (String.IsNullOrEmpty(_layoutName))
        {
          return base.Message;
        }
        else
        {
          // The resource string receives the layout name as its first format argument.
          return String.Format(Resources.LayoutNotFoundException_LayoutNotFound, _layoutName);
        }
      }
    }
  }
}
