/*
 * Void delegates taking no, two or three contravariant arguments.
 */
namespace NorvoFen.RuntimeBase.Sys.Events;

public delegate void ZetaAction();

public delegate void ZetaAction<in T1, in T2>(T1 arg1, T2 arg2);

public delegate void ZetaAction<in T1, in T2, in T3>(T1 arg1, T2 arg2, T3 arg3);
