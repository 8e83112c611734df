/*
 * Exception identified by its type alone; its three constructors pass an optional message and
 * inner exception straight to Exception.
 */
using System;






namespace NorvoFen.RuntimeBusinessLogic.Upgrading.Core
{
  [Serializable]
  public class UpdateProgramRequiredException : Exception
  {
    public UpdateProgramRequiredException()
    {
    }

    public UpdateProgramRequiredException(string message)
      : base(message)
    {
    }

    public UpdateProgramRequiredException(string message, Exception inner)
      : base(message, inner)
    {
    }
  }
}
