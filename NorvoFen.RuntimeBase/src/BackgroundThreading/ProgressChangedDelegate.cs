/*
 * Handler signature for a BackgroundWorker progress report, receiving the worker.
 */
using System.ComponentModel;


namespace NorvoFen.RuntimeBase.BackgroundThreading;

public delegate void ProgressChangedDelegate(BackgroundWorker bw, ProgressChangedEventArgs e);
