/*
 * Completion handler signature receiving the worker and extended completion data.
 */
using System.ComponentModel;

namespace NorvoFen.RuntimeBase.BackgroundThreading;

public delegate void RunWorkerCompletedDelegate(BackgroundWorker bw, ExtendedRunWorkerCompletedEventArgs e);
