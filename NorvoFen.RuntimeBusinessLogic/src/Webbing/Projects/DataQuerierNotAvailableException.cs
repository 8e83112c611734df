/*
 * Declares a serializable exception type that adds nothing beyond the three usual constructors,
 * which pass no message, a message, or a message and an inner exception through to Exception.
 */
using System;

namespace NorvoFen.RuntimeBusinessLogic.Webbing.Projects;

[Serializable]
public class DataQuerierNotAvailableException
    :
        Exception
{
    public
        DataQuerierNotAvailableException()
    {
    }

    public
        DataQuerierNotAvailableException(
            string
                message
        )
        :
            base(
                message
            )
    {
    }

    public
        DataQuerierNotAvailableException(
            string
                message,
            Exception
                inner
        )
        :
            base(
                message,
                inner
            )
    {
    }
}
