/*
 * Delegate type that takes a single parameters object and returns nothing.
 */
namespace NorvoFen.RuntimeBase.ThreadPooling;

public delegate void ThreadQueuePostExecuteCallback(
    ThreadQueuePostExecuteCallbackParameters state);
