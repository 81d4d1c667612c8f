using System;

namespace TorroTro.DownloadUpdates.BITS
{
    /// <summary>
    /// DownloadStateArgs identifies the state of a file download requested through our <see cref="BitsDownloadWrapper"/> class.
    /// A DownloadError may only be given when the state is ERROR, and must be given in that case.
    /// </summary>
    internal sealed class DownloadStateArgs : EventArgs
    {
        public DownloadState State { get; }
        public DownloadError DownloadError { get; }

        public DownloadStateArgs(DownloadState state, DownloadError downloadError = null)
        {
            this.State = state;

            if (this.State == DownloadState.ERROR)
            {
                // An ERROR state without an error throws ArgumentNullException.
                this.DownloadError = downloadError ?? throw new ArgumentNullException(nameof(downloadError));
            }
            else if (downloadError != null)
            {
                // Supplying an error for any other state is reported as InvalidOperationException,
                // not as an argument exception.
                throw new InvalidOperationException(
                    $"Unable to construct {nameof(DownloadStateArgs)}. {nameof(downloadError)} can only be specified when {nameof(state)} is {DownloadState.ERROR}.");
            }
        }
    }
}
