/*
 * Event argument type that carries no data beyond the base EventArgs.
 */
using System;

namespace NorvoFen.LegacyRuntimeBusinessLogic.Publishing
{
    public class PublishedEventArgs : EventArgs
    {
    }
}
