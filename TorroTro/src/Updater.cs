/*
 * Drives the update cycle: check, download, verify and install. CheckForUpdatesAsync picks the
 * hash algorithm and server endpoint from ProductInfo, then obtains an UpdateResponse.
 * StartDownloadAsync creates a download wrapper, stores the expected hash and target path in
 * fields, and starts or reuses a job. The wrapper's events return through handlers that verify the
 * hash, raise DownloadCompleted or DownloadError, and detach the wrapper. The hash utility chosen
 * during the check is used for all later verification, so checking should come first.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Web.Services.Protocols;
using Timer = System.Timers.Timer;
using TorroTro.CheckForUpdates;
using TorroTro.DownloadUpdates;
using TorroTro.Utilities;

namespace TorroTro
{
    public class Updater : IUpdater
    {
        /// <summary>
        /// Dependencies are internal and reassignable, so code in this assembly can substitute
        /// them; the constructor supplies the production implementations.
        /// </summary>
        internal ICheckForUpdatesWrapperFactory _checkForUpdatesWrapperFactory;
        internal IHashUtility _hashUtility;
        internal IFile _fileHelper;
        internal IProcess _process;
        /// <summary>
        /// Set by StartDownloadAsync and read later by HandleDownloadFinished; a second download
        /// overwrites both values before the first one completes.
        /// </summary>
        internal string _fileHashCode;
        internal string _downloadFileName;
        internal IDownloadWrapperFactory DownloadWrapperFactoryImpl { get; set; }
        /// <summary>
        /// Set by InitializeDownloadApi and cleared by CleanupDownloadApi; cancel, pause and resume
        /// act only while it is set.
        /// </summary>
        internal IDownloadWrapper DownloadWrapper { get; set; }

        public Updater()
        {
            _checkForUpdatesWrapperFactory = new CheckForUpdatesWrapperFactory();
            _process = new ProcessWrapper();
            _fileHelper = new Utilities.File();
            _hashUtility = new HashUtility(_fileHelper, new SHA1HashAlgorithmFactory());
            DownloadWrapperFactoryImpl = new DownloadWrapperFactory();
        }

        public async Task<UpdateResponse> CheckForUpdatesAsync(ProductInfo productInfo)
        {
            return await CheckForUpdatesAsync(productInfo, CancellationToken.None);
        }

        public async Task<UpdateResponse> CheckForUpdatesAsync(ProductInfo productInfo, CancellationToken cancellationToken)
        {
            // Exceptions of the types in the filter below are wrapped in CheckForUpdatesException;
            // any other exception reaches the caller unchanged.
            try
            {
                
                //This is the most appropriate place to alter the hashUtility class to enable/disable major version updates as the only thing affected by major version updates 
                //is the hashing applied on the deserialized response and on the update exe itself
                _hashUtility = productInfo.EnableMajorVersionUpdates ? 
                    new HashUtility(_fileHelper, new SHA256HashAlgorithmFactory()) : 
                    new HashUtility(_fileHelper, new SHA1HashAlgorithmFactory());
                // The same flag selects both the REST endpoint and the SHA-256 hash, so enabling
                // major updates switches the protocol and the hash together.
                Uri serverUri = productInfo.ServerEnvironment.GetServerUri(productInfo.EnableMajorVersionUpdates);
                return await _checkForUpdatesWrapperFactory.Create(serverUri, productInfo.EnableMajorVersionUpdates).
                    SendCheckForUpdatesRequestAsync(productInfo, cancellationToken, serverUri);
            }
            catch (Exception ex) when (
				   ex is SoapException
				|| ex is System.Net.Http.HttpRequestException
				|| ex is TimeoutException
				|| ex is ArgumentNullException
				|| ex is TaskCanceledException
				|| ex is System.ServiceModel.CommunicationException)
			{
				throw new CheckForUpdatesException("Error occurred while checking for updates.", ex);
			}
        }

        public async Task InstallUpdateAsync(DownloadResult downloadResult)
        {
            // Runs the synchronous install on a thread-pool thread; the task completes once the
            // installer has started, not when it finishes.
            await Task.Run(() => InstallUpdate(downloadResult));
        }

        public async Task InstallUpdateAsync(DownloadResult downloadResult, InstallOptions installOptions)
        {
            await Task.Run(() => InstallUpdate(downloadResult, installOptions));
        }

        public void InstallUpdate(DownloadResult downloadResult)
        {
            InstallUpdate(downloadResult, InstallOptions.None);
        }

        public void InstallUpdate(DownloadResult downloadResult, InstallOptions installOptions)
        {
            try
            {
                // The installer is verified again immediately before launch; a mismatch throws
                // InvalidHashException, which is wrapped below.
                _hashUtility.AssertFileHasExpectedHash(downloadResult.InstallerPath, downloadResult.FileHashCode);

                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = downloadResult.InstallerPath,
                    CreateNoWindow = true,
                    Arguments = installOptions.ToString(),
                    UseShellExecute = true
                };
                // Process.Start can return null when shell execution starts no new process; the
                // handle is disposed at once and the installer is not awaited.
                _process.Start(startInfo)?.Dispose();
            }
            catch (Exception ex) when (
                ex is FileNotFoundException
                || ex is ArgumentNullException
                || ex is Win32Exception
                || ex is InvalidHashException
                || ex is InvalidOperationException
                || ex is PlatformNotSupportedException
                || ex is ObjectDisposedException)
            {
                throw new UnableToInstallUpdateException("Unable to install update. Please examine the inner exception for more info.",
                                                         ex);
            }
        }

        internal void HandleDownloadError(object sender, DownloadErrorArgs args)
        {
            // Forwards the wrapper's error to subscribers, then detaches the wrapper so no later
            // events from it reach this Updater.
            OnDownloadError(args);
            CleanupDownloadApi();
        }

        internal void HandleDownloadFinished(object sender, EventArgs e)
        {
            try
            {
                _hashUtility.AssertFileHasExpectedHash(_downloadFileName, _fileHashCode);
            }
            catch (InvalidHashException ex)
            {
                // A hash mismatch becomes an InvalidHashcodeError with API code 0 and the
                // exception's message; the wrapper is detached and no completion is raised.
                var downloadError = new DownloadError(DownloadErrorCodes.InvalidHashcodeError, 0, ex.Message);
                OnDownloadError(new DownloadErrorArgs(downloadError));
                CleanupDownloadApi();
                return;
            }


            var downloadArgs = new DownloadResult(_downloadFileName, _fileHashCode);
            var eventArgs = new DownloadCompletedArgs { Result = downloadArgs };

            OnDownloadCompleted(eventArgs);
            CleanupDownloadApi();
        }

        public event EventHandler<DownloadCompletedArgs> DownloadCompleted;
        internal virtual void OnDownloadCompleted(DownloadCompletedArgs args)
        {
            DownloadCompleted?.Invoke(this, args);
        }

        public event EventHandler<DownloadErrorArgs> DownloadError;
        internal virtual void OnDownloadError(DownloadErrorArgs args)
        {
            DownloadError?.Invoke(this, args);
        }

        /// <summary>
        /// IProgress is an interface that allows downloadProgress to be passed in from the caller. This is an optional parameter.
        /// </summary>
        /// <param name="downloadOptions"></param>
        /// <param name="updateResponse"></param>
        /// <param name="downloadProgress"></param>
        /// <returns>
        /// A boolean indicating whether the update has successfully started downloading or not
        /// </returns>
        public async Task<bool> StartDownloadAsync(DownloadOptions downloadOptions, UpdateResponse updateResponse, IProgress<int> downloadProgress)
        {
            // The whole start sequence runs on the thread pool, so DownloadError or
            // DownloadCompleted can fire on that thread before the task completes.
            return await Task.Run(() =>
            {
                try
                {
                    InitializeDownloadApi();
                }
                catch (Exception ex)
                {
                    // Unwraps to the innermost exception so that its HResult and message, not a
                    // wrapper's, become the API error code and text.
                    while (ex.InnerException != null)
                    {
                        ex = ex.InnerException;
                    }

                    var error = new DownloadError(DownloadErrorCodes.DownloadApiError, ex.HResult, ex.Message ?? "");
                    OnDownloadError(new DownloadErrorArgs(error));
                    // Failure to create the download API is reported through the DownloadError
                    // event and a false result, not through an exception.
                    return false;
                }

                // The hash is sent in the update response. It must be stored for later when it's compared against the hash of the downloaded file.
                var settings = new DownloadSettings(downloadOptions, updateResponse);

                // An invalid response has already made DownloadSettings throw ArgumentException,
                // which faults the returned task.
                _fileHashCode = updateResponse.FileHashCode;

                // Get name for download job
                var downloadName = GetDownloadName(updateResponse.Product, updateResponse.NextVersion);
                // With folder F, product Widget, version 3.2 and a link ending in setup.exe, the
                // target path becomes F\Widget3Update.exe.
                _downloadFileName = GetDownloadFileName(downloadName, downloadOptions.DownloadLocation, updateResponse.DownloadLink.AbsoluteUri);

                // A file already on disk with the expected hash is reported as completed at once;
                // false then means no transfer started, not failure.
                if (HasFileBeenDownloaded(_downloadFileName, _fileHashCode))
                {
                    var downloadArgs = new DownloadResult(_downloadFileName, _fileHashCode);
                    var eventArgs = new DownloadCompletedArgs { Result = downloadArgs };

                    OnDownloadCompleted(eventArgs);
                    CleanupDownloadApi();
                    return false;
                }

                settings.DownloadName = downloadName;
                settings.DownloadFileName = _downloadFileName;

                return DownloadWrapper.DownloadFile(settings, downloadProgress);
            });
        }

        public async Task<bool> StartDownloadAsync(DownloadOptions downloadOptions, UpdateResponse updateResponse)
        {
            return await StartDownloadAsync(downloadOptions, updateResponse, null);
        }


        public void CancelDownloadingUpdate()
        {
            DownloadWrapper?.CancelDownload();
            CleanupDownloadApi();
        }

        public void PauseDownloadingUpdate()
        {
            // When no wrapper is active, for example after a completion or an error has detached
            // it, pausing does nothing.
            DownloadWrapper?.PauseDownload();
        }

        public void ResumeDownloadingUpdate()
        {
            DownloadWrapper?.ResumeDownload();
        }

        private void InitializeDownloadApi()
        {
            // A new wrapper is created for each download; if the factory throws,
            // StartDownloadAsync turns that into a DownloadError event.
            DownloadWrapper = DownloadWrapperFactoryImpl.CreateDownloadWrapper();
            DownloadWrapper.DownloadFinished += HandleDownloadFinished;
            DownloadWrapper.DownloadErrorOccurred += HandleDownloadError;
        }

        private void CleanupDownloadApi()
        {
            // Unsubscribing before dropping the reference keeps late events from a detached
            // wrapper from reaching this Updater.
            if (DownloadWrapper != null)
            {
                DownloadWrapper.DownloadFinished -= HandleDownloadFinished;
                DownloadWrapper.DownloadErrorOccurred -= HandleDownloadError;
                DownloadWrapper = null;
            }
        }

        internal string GetDownloadName(string productName, Version nextVersion)
        {
            // Widget with version 3.2 gives Widget3Update; every version sharing a major number
            // gets the same job name, which lets an earlier job be found and resumed.
            return productName + nextVersion.Major.ToString() + "Update";
        }

        internal string GetDownloadFileName(string downloadName, string folder, string url)
        {
            var extension = Path.GetExtension(url);
            var downloadFile = downloadName + extension;
            return Path.Combine(folder, downloadFile);
        }

        internal bool HasFileBeenDownloaded(string downloadFileName, string fileHashCode)
        {
            if (_fileHelper.Exists(downloadFileName))
            {
                try
                {
                    _hashUtility.AssertFileHasExpectedHash(downloadFileName, fileHashCode);
                }
                catch
                {
                    // Any failure while hashing, not only a mismatch, counts as not downloaded, so
                    // a partial or unreadable file leads to a fresh download.
                    return false;
                }
                return true;
            }
            return false;
        }
    }
}
