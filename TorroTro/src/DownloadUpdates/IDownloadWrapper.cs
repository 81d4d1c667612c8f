using System;

namespace TorroTro.DownloadUpdates
{
    /// <summary>
    /// Thin layer over the BITS manager that the updater talks to. Completion and failure are
    /// signalled through events, not through the return value of DownloadFile.
    /// </summary>
    interface IDownloadWrapper
    {
        /// <summary>
        /// This event is triggered when a BITS download service has finished downloading a specified installer.
        /// Subscribe to this event to act on the result (be it install completion, error, or cancellation).
        /// </summary>
        event EventHandler DownloadFinished;

        /// <summary>
        /// This event is triggered if a BITS Download job fails for whatever reason.
        /// </summary>
        event EventHandler<DownloadErrorArgs> DownloadErrorOccurred;

        /// <summary>
        /// This method takes in DownloadSettings, which is an encapsulated object containing all BITS Download details (download Destination, download encryption policy,
        /// file hash to check against, local download destination, and Uri of the update we wish to download).  This method queues a file to download by sending a request
        /// to the BITS windows download manager.  The return value is true if the process complete successfully,
        /// and false otherwise.
        /// </summary>
        /// <param name="downloadSettings">This is the set of download details to be used to download the file.</param>
        /// <param name="downloadProgress">The user supplied callback to give the user download progress.</param>
        bool DownloadFile(DownloadSettings downloadSettings, IProgress<int> downloadProgress);

        /// <summary>
        /// This method simply cancels a download job, stopping any further download progress, and sets the download state
        /// to canceled locally.
        /// </summary>
        void CancelDownload();
        
        /// <summary>
        /// This method simply pauses a download job, stopping any current download progress, and sets the download state
        /// to paused locally.
        /// </summary>
        void PauseDownload();

        /// <summary>
        /// This method simply resumes a download job, completely restarting it, and progresses its download as if
        /// a new job was created.
        /// </summary>
        void ResumeDownload();
    }
}
