/*
 * Event data object that carries no values beyond the EventArgs base.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Publishing
{
    public sealed class PublishedEventArgs : EventArgs
    {
        public PublishedEventArgs()
        {
        }
    }
}
