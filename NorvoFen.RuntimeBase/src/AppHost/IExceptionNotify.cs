using System;
using System.Windows.Forms;

namespace NorvoFen.RuntimeBase.AppHost;

/// <summary>
/// Receives exceptions that the business logic wants the user to see.
/// </summary>
public interface IExceptionNotify
{
    void NotifyAboutException(Exception x, IWin32Window hint);
}
