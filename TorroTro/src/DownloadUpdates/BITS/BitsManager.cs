/*
 * Drives update downloads through Windows BITS: a job is created or resumed, configured from the
 * download options and started, and BITS then calls back here for errors and state changes, which
 * become DownloadStateChanged events. DownloadJob holds the tracked job; it is set only after a
 * job starts and is cleared on cancel, error or completion. While a job runs, a pool task polls
 * its byte counts and reports whole percentages, stopping once _tokenSource is cancelled or
 * cleared. Failures are reported as ERROR events rather than thrown.
 */
using BITSReference5_0;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace TorroTro.DownloadUpdates.BITS
{
	internal class BitsManager : IBitsManager, IBackgroundCopyCallback2, IDisposable
	{
		/// <summary>
		/// Cost-flag values for the job's cost property, chosen by
		/// AllowDownloadingOverMeteredConnection.
		/// </summary>
		private const uint CostStateTransferAlways = 0x800000FF;
		private const uint CostStateTransferStandard = 0x80000021;
		/// <summary>
		/// Combined into the notify flags so that BITS calls JobError and JobModification.
		/// </summary>
		private const uint NotifyJobError = 0x2;
		private const uint NotifyJobModification = 0x8;
		/// <summary>
		/// In the queue-manager error context, this code marks an invalid server SSL certificate.
		/// </summary>
		private const int SslCertificateInvalidErrorCode = -2145386407;

		/// <summary>
		/// A new source is created for each monitoring session; the polling loop exits once it is
		/// cancelled or set to null.
		/// </summary>
		internal CancellationTokenSource _tokenSource;
		// make volatile to prevent caching across threads
		internal volatile int _percentDownloaded;

		internal BackgroundCopyManager5_0 DownloadManager { get; set; }
		/// <summary>
		/// The job being tracked, or null; suspend, resume, cancel and the progress loop all act on
		/// it.
		/// </summary>
		internal IBackgroundCopyJob DownloadJob { get; set; }
		public event EventHandler<DownloadStateArgs> DownloadStateChanged;

		internal virtual void OnDownloadStateChanged(DownloadStateArgs e)
		{
			DownloadStateChanged?.Invoke(this, e);
		}

		internal BitsManager()
		{
			DownloadManager = new BackgroundCopyManager5_0Class();
		}

		/// <summary>
		/// The job's display name is settings.DownloadName, which AnyPreExistingDownloadJobs later
		/// matches. If any step throws, an ERROR event is raised, the partly built job is cancelled
		/// and false is returned.
		/// </summary>
		public bool DownloadFile(DownloadSettings settings, IProgress<int> downloadProgress)
		{
			bool jobStarted = false;
			IBackgroundCopyJob job = null;

			try
			{
				GUID jobId = default;
				DownloadManager.CreateJob(settings.DownloadName, BG_JOB_TYPE.BG_JOB_TYPE_DOWNLOAD, ref jobId, ref job);
				if (job != null)
				{
					job.AddFile(settings.Response.DownloadLink.AbsoluteUri, settings.DownloadFileName);
				}

				// The cast yields null when the job lacks this interface, and cost flags are then
				// skipped.
				var job5 = job as IBackgroundCopyJob5;
				if (StartJobUsingDownloadPreferences(job, job5, settings))
				{
					StartMonitoringDownloadProgress(downloadProgress);
					jobStarted = true;
				}
			}
			catch (Exception ex)
			{
				NotifyClientOfException(ex, job);
				CancelJob(job);
			}

			return jobStarted;
		}

		/// <summary>
		/// The checks run in order: a job for an older version is cancelled; a job that already
		/// transferred is completed and reported COMPLETE without monitoring; any other job is
		/// reconfigured and restarted.
		/// </summary>
		public bool ResumedExistingDownload(IBackgroundCopyJob job, DownloadSettings settings,
			IProgress<int> downloadProgress)
		{
			// if job version is outdated remove and do not attempt resume
			if (!JobIsLatestVersion(job, settings))
			{
				CancelJob(job);
				return false;
			}

			// if job was somehow completed but not handled, complete it and notify client
			if (IsJobStateTransferred(job))
			{
				try
				{
					job.Complete();
				}
				catch
				{
					// if we catch here there was probably some sort of file IO error,
					//  so this download will just have to start over next time
					CancelJob(job);
					return false;
				}

				OnDownloadStateChanged(new DownloadStateArgs(DownloadState.COMPLETE, null));
				return true;
			}

			// job state is not completed so attempt to resume
			var job5 = job as IBackgroundCopyJob5;
			if (!StartJobUsingDownloadPreferences(job, job5, settings))
			{
				return false;
			}

			StartMonitoringDownloadProgress(downloadProgress);
			return true;
		}

		public bool IsJobStateTransferred(IBackgroundCopyJob job)
		{
			return GetJobState(job) == BG_JOB_STATE.BG_JOB_STATE_TRANSFERRED;
		}

		/// <summary>
		/// Monitoring is stopped before the job is cancelled, and the reference is dropped so that
		/// later suspend and resume calls do nothing.
		/// </summary>
		public void CancelDownload()
		{
			_tokenSource?.Cancel();
			_percentDownloaded = 0;
			CancelJob(DownloadJob);
			DownloadJob = null;
		}

		public void SuspendDownload()
		{
			try
			{
				DownloadJob?.Suspend();
			}
			catch (Exception ex)
			{
				NotifyClientOfException(ex, DownloadJob);
			}
		}

		public void ResumeDownload()
		{
			try
			{
				DownloadJob?.Resume();
			}
			catch (Exception ex)
			{
				NotifyClientOfException(ex, DownloadJob);
			}
		}

		/// <summary>
		/// This only drops references; the BITS job is not cancelled.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				DownloadJob = null;
				DownloadManager = null;

				disposedValue = true;
			}
		}

		// This code added to correctly implement the disposable pattern.
		public void Dispose()
		{
			// Do not change this code. Put cleanup code in Dispose(bool disposing) above.
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// When error is null but the job is in an error or transient-error state, the job's own
		/// BITS error is fetched. A BITS error supplies the context, the code and a description in
		/// the current UI culture. Without one, the category is UnknownError, and the innermost
		/// exception supplies the message and HResult. If reading these details throws, the context
		/// becomes unknown.
		/// </summary>
		internal DownloadError CreateDownloadError(IBackgroundCopyJob job, IBackgroundCopyError error, Exception exception)
		{
			int code = 0;
			var description = string.Empty;
			var category = DownloadErrorCodes.NoError;
			BG_ERROR_CONTEXT context = BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_NONE;

			// attempt to get detailed error information from BITS if possible
			try
			{
				if (job != null)
				{
					if (GetJobState(job) == BG_JOB_STATE.BG_JOB_STATE_ERROR ||
						GetJobState(job) == BG_JOB_STATE.BG_JOB_STATE_TRANSIENT_ERROR)
					{
						job.GetError(ref error);
					}
				}

				if (error != null)
				{
					error.GetError(ref context, ref code);
					// get the localized description of the BITS error to surface to clients
					var cultureIdentifier = (uint)CultureInfo.CurrentUICulture.LCID;
					error.GetErrorDescription(cultureIdentifier, ref description);
				}

				// If send a download exception, copy the code and description
				if (error == null)
				{
					category = DownloadErrorCodes.UnknownError;
					if (exception != null)
					{
						var e = exception;
						while (e.InnerException != null)
						{
							e = e.InnerException;
						}
						description = e.Message ?? "";
						if (code == 0)
						{
							code = e.HResult;
						}
					}
					return new DownloadError(category, code, description);
				}
			}
			catch (Exception ex)
			{
				context = BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_UNKNOWN;
				description = "Exception thrown while getting error information:"
					+ Environment.NewLine
					+ (ex.InnerException?.Message ?? ex.Message);
			}

			// A context with no listed case, including NONE, falls to DownloadApiError.
			switch (context)
			{
				case BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_UNKNOWN:
					category = DownloadErrorCodes.UnknownError;
					break;
				case BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_LOCAL_FILE:
					category = DownloadErrorCodes.DownloadLocalFileError;
					break;
				case BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_REMOTE_FILE:
					category = DownloadErrorCodes.DownloadRemoteFileError;
					break;
				case BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_GENERAL_TRANSPORT:
					category = DownloadErrorCodes.DownloadServerConnectionError;
					break;
				case BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_GENERAL_QUEUE_MANAGER:
					category = code == SslCertificateInvalidErrorCode
						? DownloadErrorCodes.DownloadServerSSLCertificateInvalid
						: DownloadErrorCodes.DownloadConnectionErrorLikelyFromOfflineOrPortBlocking;
					break;
				default:
					category = DownloadErrorCodes.DownloadApiError;
					break;
			}

			return new DownloadError(category, code, description);
		}

		/// <summary>
		/// A job state that cannot be read counts as error here, so monitoring stops.
		/// </summary>
		internal bool ShouldMonitorDownloadProgress()
		{
			if (DownloadJob == null)
			{
				return false;
			}

			var state = GetJobState(DownloadJob);
			return state != BG_JOB_STATE.BG_JOB_STATE_CANCELLED
				&& state != BG_JOB_STATE.BG_JOB_STATE_ERROR
				&& state != BG_JOB_STATE.BG_JOB_STATE_TRANSFERRED
				&& state != BG_JOB_STATE.BG_JOB_STATE_ACKNOWLEDGED;
		}

		/// <summary>
		/// Each pass turns the byte counts into a whole percentage; for example, 512 of 2048 bytes
		/// gives 0.25, which is reported as 25. The loop also stops when progress is null or
		/// GetProgress throws.
		/// </summary>
		internal async Task GetPercentDownloadProgress(IProgress<int> progress)
		{
			await Task.Run(() =>
			{
				_BG_JOB_PROGRESS downloadProgress = default;
				while (DownloadJob != null && ShouldMonitorDownloadProgress())
				{
					var state = GetJobState(DownloadJob);
					if (progress == null || (_tokenSource?.IsCancellationRequested ?? true)
						|| state == BG_JOB_STATE.BG_JOB_STATE_TRANSFERRED
						|| state == BG_JOB_STATE.BG_JOB_STATE_CANCELLED
						|| state == BG_JOB_STATE.BG_JOB_STATE_ACKNOWLEDGED
						|| state == BG_JOB_STATE.BG_JOB_STATE_ERROR)
					{
						break;
					}
					try
					{
						DownloadJob.GetProgress(ref downloadProgress);
					}
					catch
					{
						break;
					}
					// BytesTotal can be zero, e.g. for an empty file; that counts as 0 rather than NaN.
					var percent = downloadProgress.BytesTotal == 0 ? 0 : (double) downloadProgress.BytesTransferred / downloadProgress.BytesTotal;

					// cast to int so that client doesn't have to worry about differently formatted doubles
					// [0-100]
					_percentDownloaded = (int)(percent * 100);
					progress?.Report(_percentDownloaded);
					Thread.Sleep(50);
				}
			});
			// make sure we report that we've hit the end, regardless of _tokenSource state
			progress?.Report(_percentDownloaded);
		}

		/// <summary>
		/// Jobs are fetched one at a time until Next returns none, and the first job whose display
		/// name equals jobName exactly is returned. The method returns null on no match, or after
		/// raising an ERROR event if enumeration throws.
		/// </summary>
		public IBackgroundCopyJob AnyPreExistingDownloadJobs(string jobName)
		{
			if (string.IsNullOrEmpty(jobName))
			{
				return null;
			}
			try
			{
				DownloadManager.EnumJobs(0, out IEnumBackgroundCopyJobs jobs);
				if (jobs == null)
				{
					return null;
				}
				uint jobCount = 0;
				IBackgroundCopyJob job = null;
				var jobDisplayName = string.Empty;
				do
				{
					jobs.Next(1, ref job, ref jobCount);
					if (jobCount > 0)
					{
						job.GetDisplayName(ref jobDisplayName);
						if (jobDisplayName != null && jobDisplayName.Equals(jobName))
						{
							return job;
						}
					}
				}
				while (jobCount > 0);
			}
			catch (Exception ex)
			{
				NotifyClientOfException(ex, null);
			}

			return null;
		}

		/// <summary>
		/// The description holds the version string written when the job started. For example, a
		/// description of 2.0 against NextVersion 2.1 is outdated, and an unparsable description
		/// also counts as outdated.
		/// </summary>
		internal bool JobIsLatestVersion(IBackgroundCopyJob job, DownloadSettings settings)
		{
			var isLatest = true;
			try
			{
				job.GetDescription(out string jobDescription);
				var jobVersion = new Version(jobDescription);
				if (jobVersion != null && settings.Response.NextVersion.CompareTo(jobVersion) > 0)
				{
					isLatest = false;
				}
			}
			catch
			{
				isLatest = false;
			}

			return isLatest;
		}

		/// <summary>
		/// A fresh token source is created before the task starts so that the loop sees a live
		/// token.
		/// </summary>
		internal void StartMonitoringDownloadProgress(IProgress<int> downloadProgress)
		{
			if (downloadProgress == null)
			{
				return;
			}
			_percentDownloaded = 0;
			_tokenSource = new CancellationTokenSource();
			Task.Run(() => GetPercentDownloadProgress(downloadProgress), _tokenSource.Token);
		}

		/// <summary>
		/// A zero no-progress timeout is used when retry is disabled. An empty proxy list means
		/// autodetection; otherwise the list overrides it. On failure the job is cancelled, an
		/// ERROR event is raised and DownloadJob is left unchanged.
		/// </summary>
		internal bool StartJobUsingDownloadPreferences(IBackgroundCopyJob job, IBackgroundCopyJob5 job5, DownloadSettings settings)
		{
			try
			{
				DownloadOptions options = settings.Options;
				if (options.DisableAutomaticRetry)
				{
					job.SetNoProgressTimeout(0);
				}

				if (string.IsNullOrEmpty(options.ProxyList))
				{
					job.SetProxySettings(BG_JOB_PROXY_USAGE.BG_JOB_PROXY_USAGE_AUTODETECT, null, null);
				}
				else
				{
					job.SetProxySettings(BG_JOB_PROXY_USAGE.BG_JOB_PROXY_USAGE_OVERRIDE, options.ProxyList, string.Empty);
				}

				if (job5 != null)
				{
					var propValue = new BITS_JOB_PROPERTY_VALUE()
					{
						Dword = options.AllowDownloadingOverMeteredConnection
							? CostStateTransferAlways
							: CostStateTransferStandard
					};
					job5.SetProperty(BITS_JOB_PROPERTY_ID.BITS_JOB_PROPERTY_ID_COST_FLAGS, propValue);
				}

				job.SetPriority(options.HighPriority
					? BG_JOB_PRIORITY.BG_JOB_PRIORITY_FOREGROUND
					: BG_JOB_PRIORITY.BG_JOB_PRIORITY_LOW);

				job.SetDescription(settings.Response.NextVersion.ToString());
				job.SetNotifyFlags(NotifyJobError | NotifyJobModification);
				job.SetNotifyInterface(this);
			}
			catch (Exception ex)
			{
				NotifyClientOfException(ex, job);
				CancelJob(job);
				return false;
			}

			// DownloadJob must be set first, because ResumeDownload acts only on it and is what
			// starts the transfer.
			DownloadJob = job;
			ResumeDownload();

			return true;
		}

		public void JobTransferred(IBackgroundCopyJob job)
		{
		}

		/// <summary>
		/// Reports the error, cancels the job and ends monitoring by cancelling and clearing the
		/// token source.
		/// </summary>
		public void JobError(IBackgroundCopyJob job, IBackgroundCopyError error)
		{
			DownloadError downloadError = CreateDownloadError(job, error, null);
			OnDownloadStateChanged(new DownloadStateArgs(DownloadState.ERROR, downloadError));
			CancelJob(job);
			_tokenSource?.Cancel();
			_tokenSource = null;
			DownloadJob = null;
		}

		/// <summary>
		/// On TRANSFERRED, the percentage becomes 100 and monitoring stops either way, but COMPLETE
		/// is raised only if Complete succeeded; otherwise the job is cancelled. The error state is
		/// left to JobError.
		/// </summary>
		public void JobModification(IBackgroundCopyJob job, uint reserved)
		{
			BG_JOB_STATE state = GetJobState(job);
			switch (state)
			{
				case BG_JOB_STATE.BG_JOB_STATE_CANCELLED:
					OnDownloadStateChanged(new DownloadStateArgs(DownloadState.CANCELED, null));
					break;
				case BG_JOB_STATE.BG_JOB_STATE_QUEUED:
				case BG_JOB_STATE.BG_JOB_STATE_CONNECTING:
				case BG_JOB_STATE.BG_JOB_STATE_TRANSFERRING:
					OnDownloadStateChanged(new DownloadStateArgs(DownloadState.DOWNLOADING, null));
					break;
				case BG_JOB_STATE.BG_JOB_STATE_SUSPENDED:
					OnDownloadStateChanged(new DownloadStateArgs(DownloadState.PAUSED, null));
					break;
				case BG_JOB_STATE.BG_JOB_STATE_TRANSFERRED:
					bool jobCompletedSuccessfully = false;
					try
					{
						job.Complete();
						jobCompletedSuccessfully = true;
					}
					catch (Exception e)
					{
						NotifyClientOfException(e, job);
					}
					_percentDownloaded = 100;
					_tokenSource?.Cancel();
					_tokenSource = null;
					DownloadJob = null;
					if (jobCompletedSuccessfully)
					{
						OnDownloadStateChanged(new DownloadStateArgs(DownloadState.COMPLETE, null));
					}
					else
					{
						CancelJob(job);
					}
					break;
				case BG_JOB_STATE.BG_JOB_STATE_ACKNOWLEDGED:
				case BG_JOB_STATE.BG_JOB_STATE_TRANSIENT_ERROR:
					OnDownloadStateChanged(new DownloadStateArgs(DownloadState.IDLE, null));
					break;
			}
		}

		public void FileTransferred(IBackgroundCopyJob job, IBackgroundCopyFile pFile)
		{
		}

		/// <summary>
		/// A null BITS error lets CreateDownloadError read the job's own error first.
		/// </summary>
		internal void NotifyClientOfException(Exception ex, IBackgroundCopyJob job)
		{
			var downloadError = CreateDownloadError(job, null, ex);
			OnDownloadStateChanged(new DownloadStateArgs(DownloadState.ERROR, downloadError));
		}

		/// <summary>
		/// The state defaults to error when job is null or GetState throws.
		/// </summary>
		private BG_JOB_STATE GetJobState(IBackgroundCopyJob job)
		{
			var state = BG_JOB_STATE.BG_JOB_STATE_ERROR;
			try
			{
				if (job != null)
				{
					job.GetState(ref state);
				}
			}
			catch
			{
				// leave state as it is so caller can handle situation as appropriate
			}

			return state;
		}

		private void CancelJob(IBackgroundCopyJob job)
		{
			try
			{
				job?.Cancel();
			}
			catch (Exception ex)
			{
				NotifyClientOfException(ex, job);
			}
		}


		#region Dispose Implemented
		private bool disposedValue = false; // To detect redundant calls

		#endregion
	}
}
