/*
 * Same signature as WantCancelDelegate, but a distinct type, so instances don't convert
 * implicitly.
 */
namespace NorvoFen.RuntimeBase.ThreadPooling;

public delegate bool WantCancelThreadQueueWorkItemAction();
