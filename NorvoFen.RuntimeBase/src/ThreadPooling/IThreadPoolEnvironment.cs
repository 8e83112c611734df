/*
 * Contract with two hooks: one is handed an exception, the other applies a culture.
 */
using System;

namespace NorvoFen.RuntimeBase.ThreadPooling;

public interface IThreadPoolEnvironment
{
    void NotifyAboutException(Exception x);
    void ApplyCulture();
}
