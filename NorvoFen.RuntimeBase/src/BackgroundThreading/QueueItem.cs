/*
 * Holds one queued background job as a set of optional callbacks plus the argument handed to the
 * worker when the job starts. The controller stores each job's delegates here and later fires them
 * through the Call methods. Those methods are the only way to reach the delegates, because the
 * getters are private. Each Call method does nothing when its delegate was left unset.
 */
using System.ComponentModel;

namespace NorvoFen.RuntimeBase.BackgroundThreading
{
    /// <summary>
    /// Each callback also receives the shared BackgroundWorker, so work code can check
    /// CancellationPending or report progress on it.
    /// </summary>
    public delegate void DoWorkDelegate( BackgroundWorker worker, DoWorkEventArgs e );

    public delegate void ProgressChangedDelegate( BackgroundWorker worker, ProgressChangedEventArgs e );

    public delegate void RunWorkerCompletedDelegate( BackgroundWorker worker, ExtendedRunWorkerCompletedEventArgs e );

    internal class QueueItem
    {
        public DoWorkDelegate? DoWork { private get; set; }

        public ProgressChangedDelegate? ProgressChanged { private get; set; }

        public RunWorkerCompletedDelegate? RunWorkerCompletedSuccess { private get; set; }

        public RunWorkerCompletedDelegate? RunWorkerCompletedError { private get; set; }

        public RunWorkerCompletedDelegate? RunWorkerCompletedCancelled { private get; set; }

        public RunWorkerCompletedDelegate? RunWorkerCompleted { private get; set; }

        /// <summary>
        /// Passed as the argument of BackgroundWorker.RunWorkerAsync, so it arrives in DoWork as
        /// DoWorkEventArgs.Argument.
        /// </summary>
        public object? UserState { get; set; }

        public void CallDoWork( BackgroundWorker bw, DoWorkEventArgs e )
        {
            DoWork?.Invoke( bw, e );
        }

        public void CallProgressChanged( BackgroundWorker bw, ProgressChangedEventArgs e )
        {
            ProgressChanged?.Invoke( bw, e );
        }

        public void CallRunWorkerCompletedSuccess( BackgroundWorker bw, ExtendedRunWorkerCompletedEventArgs e )
        {
            RunWorkerCompletedSuccess?.Invoke( bw, e );
        }

        public void CallRunWorkerCompletedError( BackgroundWorker bw, ExtendedRunWorkerCompletedEventArgs e )
        {
            RunWorkerCompletedError?.Invoke( bw, e );
        }

        public void CallRunWorkerCompletedCancelled( BackgroundWorker bw, ExtendedRunWorkerCompletedEventArgs e )
        {
            RunWorkerCompletedCancelled?.Invoke( bw, e );
        }

        public void CallRunWorkerCompleted( BackgroundWorker bw, ExtendedRunWorkerCompletedEventArgs e )
        {
            RunWorkerCompleted?.Invoke( bw, e );
        }
    }
}
