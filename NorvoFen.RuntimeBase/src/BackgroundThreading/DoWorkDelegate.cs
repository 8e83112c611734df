using System.ComponentModel;

namespace NorvoFen.RuntimeBase.BackgroundThreading;

/// <summary>
/// the logic of an asynchronous thread manager
/// </summary>
public delegate void DoWorkDelegate(BackgroundWorker bw, DoWorkEventArgs e);
