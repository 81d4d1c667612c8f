using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using TorroTro.CheckForUpdates;
using TorroTro.DownloadUpdates;

namespace TorroTro
{
    /// <summary>
    /// Public entry point: check for an update, download it through BITS, verify it and install it.
    /// </summary>
    public interface IUpdater
    {
        /// <summary>
        /// Checks for updates using passed in product name and version parameters. Sends a request based on the
        /// Server Environment type passed in via the SetServerEnvironment method (SOAP Server by default). Returns
        /// an UpdateResponse object on completion.
        /// </summary>
        /// <param name="productInfo">The ProductInfo object from which we wish to retrieve information.</param>
        Task<UpdateResponse> CheckForUpdatesAsync(ProductInfo productInfo);

        /// <summary>
        /// Checks for updates using passed in product name and version parameters. Sends a request based on the
        /// Server Environment type passed in via the SetServerEnvironment method (SOAP Server by default). Returns
        /// an UpdateResponse object on completion, or sets a cancellation token (Task is in faulted state when actually cancelled).
        /// </summary>
        /// <param name="productInfo">The ProductInfo object from which we wish to retrieve information.</param>
        /// <param name="cancellationToken">Required in order to cancel a current call to check for updates.</param>
        Task<UpdateResponse> CheckForUpdatesAsync(ProductInfo productInfo, CancellationToken cancellationToken);

        /// <summary>
        /// Begins installation of the passed in, updated product. This specific method will install the file
        /// based on the InstallOptions specified (Built-in installer or a Custom installer is possible). 
        /// </summary>
        /// <param name="downloadResult">This object contains the download location of the update to be installed.</param>
        void InstallUpdate(DownloadResult downloadResult);

        /// <summary>
        /// An Asynchronous version of the InstallUpdate method. This method will install the installer
        /// using BITS file transfer. The only difference between using InstallUpdate and InstallUpdateAsync is
        /// that this method returns a Task to allow Asynchronous operation.
        /// </summary>
        /// <param name="downloadResult">This object contains the download location of the update to be installed.</param>
        Task InstallUpdateAsync(DownloadResult downloadResult);

        /// <summary>
        /// An overloaded method of InstallUpdate. This Method takes a new argument and allows a user to specify
        /// additional InstallOptions. These options are used to determine the launch behavior (arguments passed into Process object),
        /// as well as any additional wait time a user might specify after.
        /// </summary>
        /// <param name="downloadResult">This object contains the download location of the update to be installed.</param>
        /// <param name="installOptions">This object contains the required install options (specific launch behavior and optional forced-close behavior).</param>
        void InstallUpdate(DownloadResult downloadResult, InstallOptions installOptions);

        /// <summary>
        /// An overloaded method of InstallUpdateAsync. This Method takes a new argument and allows a user to specify
        /// additional InstallOptions. These options are used to determine the launch behavior (arguments passed into Process object),
        /// as well as any additional wait time a user might specify after.  The only difference is the return type of Task.
        /// </summary>
        /// <param name="downloadResult">This object contains the download location of the update to be installed.</param>
        /// <param name="installOptions">This object contains the required install options (specific launch behavior and optional forced-close behavior).</param>
        Task InstallUpdateAsync(DownloadResult downloadResult, InstallOptions installOptions);

        /// <summary>
        /// This event is triggered when a update install has finished downloading. This event MUST be subscribed to
        /// in order for the end user to take appropriate action.
        /// </summary>
        event EventHandler<DownloadCompletedArgs> DownloadCompleted;

        /// <summary>
        /// This event is triggered when a bits download job, download update operation, or an update installation job fails 
        /// for whatever reason. To see DownloadError handling working, check out the example projects.
        /// </summary>
        event EventHandler<DownloadErrorArgs> DownloadError;

        /// <summary>
        /// Takes in a download setting object to begin downloading files using BITS Windows download service. Returns a bool,
        /// true if operation completes without error, false if operation failed.
        /// </summary>
        /// <param name="downloadOptions">Specific download specifications such as BITSEncryptionPolicy and save file destination.</param>
        /// <param name="updateResponse">UpdateResponse object returned from CheckForUpdates. Used to determine which update is needed to be downloaded.</param>
        /// <param name="downloadProgress">Download progress callback. Updates status of download percentage according to total bytes downloaded/total bytes available.</param>
        Task<bool> StartDownloadAsync(DownloadOptions downloadOptions, UpdateResponse updateResponse, IProgress<int> downloadProgress);

        /// <summary>
        /// Identical to StartDownloadAsync except this method does not provide a callback to tell download progress. Will still throw download events on error, completion,
        /// and change of download state (see DownloadCompletedArgs and DownloadErrorArgs). Returns a bool, true if operation completed successfully, false otherwise.
        /// </summary>
        /// <param name="downloadOptions">Specific download specifications such as BITSEncryptionPolicy and save file destination.</param>
        /// <param name="updateResponse">UpdateResponse object returned from CheckForUpdates. Used to determine which update is needed to be downloaded.</param>
        Task<bool> StartDownloadAsync(DownloadOptions downloadOptions, UpdateResponse updateResponse);

        /// <summary>
        /// Can be called at any point in an update, provided that the current updater has not begun installation. Cancels a current
        /// download, resetting the state machines and reassigning DownloadState (works across multiple instances of an updater).
        /// </summary>
        void CancelDownloadingUpdate();

        /// <summary>
        /// Pauses the current download (see CancelDownloadingUpdate for more details). Additional implementations added
        /// to enforce limited Windows OS support for this method (some of this method only works above Windows 7).
        /// </summary>
        void PauseDownloadingUpdate();

        /// <summary>
        /// Resumes a download after PauseDownloadingUpdate() is called above (see CancelDownloadingUpdate for more details).
        /// </summary>
        void ResumeDownloadingUpdate();
    }
}
