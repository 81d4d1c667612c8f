using System;
using BITSReference5_0;

namespace TorroTro.DownloadUpdates.BITS
{
    /// <summary>
    /// Also serves as the BITS job callback through IBackgroundCopyCallback2, so job progress,
    /// errors and completion arrive on this object.
    /// </summary>
    interface IBitsManager : IBackgroundCopyCallback2
    {
        /// <summary>
        /// This event is triggered when the state of the current download changes.
        /// </summary>
        event EventHandler<DownloadStateArgs> DownloadStateChanged;

        /// <summary>
        /// Given a set of download settings, begin a download job in a completely new thread. This function, except when UseADifferentThread
        /// is set to false (synchronous mode), will return a false result for every download job not in complete state.
        /// </summary>
        bool DownloadFile(DownloadSettings settings, IProgress<int> downloadProgress);

        /// <summary>
        /// This function takes care of a BITS job thread that was already created via the older version of the Updater. It returns true
        /// if the thread needed is still active, false otherwise.
        /// </summary>
        bool ResumedExistingDownload(IBackgroundCopyJob job, DownloadSettings settings, IProgress<int> downloadProgress);

        /// <summary>
        /// This function checks to see if the job requested has been transferred and ready to be completed.
        /// </summary>
        /// <param name="job">The current job that is pending download completion.</param>
        bool IsJobStateTransferred(IBackgroundCopyJob job);

        /// <summary>
        /// The definition for canceling a download job of type IBackgroundCopyJob.
        /// </summary>
        void CancelDownload();

        /// <summary>
        /// The definition for pausing a download job of type IbackgroundCopyJob.
        /// </summary>
        void SuspendDownload();

        /// <summary>
        /// This function tells us if we should resume an already started job, or start a new job.
        /// </summary>
        void ResumeDownload();

        /// <summary>
        /// This property tells TorroTroSDK whether there is a pre-existing download job from a previous Updater. If the state of the
        /// one the updater finds is in the state QUEUED, the state is changed to transfer queued. This property is null if there is no related
        /// download.
        /// </summary>
        IBackgroundCopyJob AnyPreExistingDownloadJobs(string jobName);
    }
}
