/*
 * Adapts a background-transfer (BITS) manager to the downloader interface that Updater uses. The
 * constructor creates the manager and subscribes to its state changes, which become
 * DownloadFinished or DownloadErrorOccurred events; other states are dropped. Start, cancel, pause
 * and resume pass straight to the manager. Dispose detaches the state handler so the wrapper stops
 * raising events.
 */
using System;
using TorroTro.DownloadUpdates.BITS;

namespace TorroTro.DownloadUpdates
{
    internal class BitsDownloadWrapper : IDownloadWrapper, IDisposable
    {

        //This property is internal to assist with Mocking for unit testing.
        internal IBitsManager Manager { get; set; }

        public event EventHandler DownloadFinished;
        internal virtual void OnDownloadFinished()
        {
            DownloadFinished?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<DownloadErrorArgs> DownloadErrorOccurred;
        internal virtual void OnDownloadError(DownloadErrorArgs args)
        {
            DownloadErrorOccurred?.Invoke(this, args);
        }

        /// <exception cref="System.Exception">A general .Net exception thrown when the COM call fails.</exception>
        internal BitsDownloadWrapper()
        {
            this.Manager = new BitsManager();
            this.Manager.DownloadStateChanged += HandleDownloadStateChanged;
        }

        /// <exception cref="System.Exception">A general .Net exception thrown when the COM call fails and the download job can't be created or resumed</exception>
        public bool DownloadFile(DownloadSettings downloadSettings, IProgress<int> downloadProgress)
        {
            // When a job with this download name already exists, jobStarted is captured before
            // resuming: it is true unless the job had already reached the transferred state. If
            // resuming fails, a fresh job is requested instead.
            var previousJob = Manager.AnyPreExistingDownloadJobs(downloadSettings.DownloadName);
            if (previousJob != null)
            {
                var jobStarted = !Manager.IsJobStateTransferred(previousJob);
                if (Manager.ResumedExistingDownload(previousJob, downloadSettings, downloadProgress))
                {
                    return jobStarted;
                }
            }

			return Manager.DownloadFile(downloadSettings, downloadProgress);
        }

        public void CancelDownload()
        {
            this.Manager.CancelDownload();
        }

        public void PauseDownload()
        {
            this.Manager.SuspendDownload();
        }

        public void ResumeDownload()
        {
            this.Manager.ResumeDownload();
        }

        internal void HandleDownloadStateChanged(object sender, DownloadStateArgs args)
        {
            switch (args.State)
            {
                case DownloadState.ERROR:
                    // DownloadStateArgs requires a DownloadError for the ERROR state, so the
                    // forwarded Result is not null here.
                    var downloadArgs = new DownloadErrorArgs(args.DownloadError);
                    this.OnDownloadError(downloadArgs);
                    break;
                case DownloadState.COMPLETE:
                    this.OnDownloadFinished();
                    break;
                // All other states produce no event.
                default:
                    break;
            }
        }

        #region IDisposable Support
		private bool disposedValue = false;

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes every Dispose call after the first do nothing.
            if (!disposedValue)
            {
                // Unsubscribing stops the manager from calling this wrapper's handler; without it,
                // later state changes could still raise this wrapper's events.
                if (disposing)
                {
                    Manager.DownloadStateChanged -= HandleDownloadStateChanged;
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code.  Put cleanup code in Dispose(bool disposing) above.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
