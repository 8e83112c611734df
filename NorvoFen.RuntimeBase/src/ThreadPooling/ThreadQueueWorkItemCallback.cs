/*
 * Delegate type that takes a work-item parameters object and returns nothing.
 */
namespace NorvoFen.RuntimeBase.ThreadPooling;

public delegate void ThreadQueueWorkItemCallback(ThreadQueueWorkItemCallbackParameters state);
