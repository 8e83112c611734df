/*
 * Carries a failed update's error messages to handlers, as the array given.
 */
namespace Ralvenor.VoyagerLibrary.Data.Common
{
    using System;

    public class UpdateErrorOccurredEventArgs : System.EventArgs
    {
        public UpdateErrorOccurredEventArgs(string[] errors)
        {
            Errors = errors;
        }

        public string[] Errors { get; private set; }
    }
}
