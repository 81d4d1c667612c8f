// Stand-in for the Windows BITS service itself: jobs that download one file each on a worker
// thread, through the framework (a FileStream for file: URLs, HttpClient for http: and https:),
// into a temporary file beside the target that Complete() moves into place. A suspended transfer
// waits where it is until it is resumed or cancelled. The jobs belong to the service, not to one
// manager, so a later manager finds the jobs that an earlier one left.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;

namespace BITSReference5_0
{
    public class BackgroundCopyManager5_0Class : BackgroundCopyManager5_0
    {
        /// <summary>
        /// The jobs still in the service; a cancelled or acknowledged job leaves it.
        /// </summary>
        internal static readonly List<BackgroundCopyJob> Jobs = new List<BackgroundCopyJob>();

        public void CreateJob(string displayName, BG_JOB_TYPE type, ref GUID jobId, ref IBackgroundCopyJob job)
        {
            var created = new BackgroundCopyJob(displayName);
            lock (Jobs)
            {
                Jobs.Add(created);
            }
            job = created;
        }

        /// <summary>
        /// flags is ignored here and every job in the list is given, whereas real BITS lists only
        /// the caller's jobs unless flags asks for all users; the list also lasts only as long as
        /// the process, while real BITS keeps jobs across processes and restarts.
        /// </summary>
        public void EnumJobs(uint flags, out IEnumBackgroundCopyJobs jobs)
        {
            lock (Jobs)
            {
                jobs = new BackgroundCopyJobs(Jobs.ToArray());
            }
        }
    }

    internal class BackgroundCopyJobs : IEnumBackgroundCopyJobs
    {
        private readonly IBackgroundCopyJob[] _jobs;
        private int _next;

        internal BackgroundCopyJobs(IBackgroundCopyJob[] jobs)
        {
            _jobs = jobs;
        }

        /// <summary>
        /// Hands out at most one job per call whatever count is, where real BITS fills up to count
        /// jobs.
        /// </summary>
        public void Next(uint count, ref IBackgroundCopyJob job, ref uint fetched)
        {
            fetched = 0;
            if (count > 0 && _next < _jobs.Length)
            {
                job = _jobs[_next++];
                fetched = 1;
            }
        }
    }

    internal class BackgroundCopyError : IBackgroundCopyError
    {
        private readonly BG_ERROR_CONTEXT _context;
        private readonly Exception _exception;

        internal BackgroundCopyError(BG_ERROR_CONTEXT context, Exception exception)
        {
            _context = context;
            _exception = exception;
        }

        public void GetError(ref BG_ERROR_CONTEXT context, ref int code)
        {
            context = _context;
            code = _exception.HResult;
        }

        /// <summary>
        /// languageId is ignored: the description is the exception's message, not text in the
        /// requested language as real BITS gives.
        /// </summary>
        public void GetErrorDescription(uint languageId, ref string description)
        {
            description = _exception.Message;
        }
    }

    internal class BackgroundCopyJob : IBackgroundCopyJob5
    {
        /// <summary>
        /// Real BITS also notifies on transfer (flag 0x1, JobTransferred) and per file (0x10,
        /// FileTransferred); this stub never calls either, only JobModification and JobError.
        /// </summary>
        private const uint NotifyJobError = 0x2;
        private const uint NotifyJobModification = 0x8;
        private const ulong SizeUnknown = ulong.MaxValue;

        /// <summary>
        /// Callbacks run one after another on the service's own thread, never under a job's lock,
        /// so a callback may call back into the job.
        /// </summary>
        private static readonly BlockingCollection<Action> Notifications = StartNotifying();

        private readonly object _lock = new object();
        private readonly string _displayName;
        private string _description = string.Empty;
        private string _remoteUrl;
        private string _localName;
        private string _proxy;
        private BG_JOB_STATE _state = BG_JOB_STATE.BG_JOB_STATE_SUSPENDED;
        private ulong _bytesTotal = SizeUnknown;
        private ulong _bytesTransferred;
        private uint _notifyFlags;
        private IBackgroundCopyCallback2 _callback;
        private IBackgroundCopyError _error;
        private bool _started;

        internal BackgroundCopyJob(string displayName)
        {
            _displayName = displayName;
        }

        private string TemporaryName => _localName + ".tmp";

        private static BlockingCollection<Action> StartNotifying()
        {
            var notifications = new BlockingCollection<Action>();
            new Thread(() =>
            {
                foreach (var notify in notifications.GetConsumingEnumerable())
                {
                    try
                    {
                        notify();
                    }
                    catch (Exception)
                    {
                        // A failing callback does not stop the service.
                    }
                }
            }) { IsBackground = true, Name = "BITS notifications" }.Start();
            return notifications;
        }

        public void AddFile(string remoteUrl, string localName)
        {
            lock (_lock)
            {
                _remoteUrl = remoteUrl;
                _localName = localName;
            }
        }

        /// <summary>
        /// Real BITS also resumes a job in the error or transient error state, and reports a job
        /// without files through the HRESULT BG_E_EMPTY rather than this exception; here only a
        /// suspended job moves, and an error is final.
        /// </summary>
        public void Resume()
        {
            lock (_lock)
            {
                if (_state != BG_JOB_STATE.BG_JOB_STATE_SUSPENDED)
                {
                    return;
                }
                if (_remoteUrl == null)
                {
                    throw new InvalidOperationException("The job has no file to transfer.");
                }
                SetState(BG_JOB_STATE.BG_JOB_STATE_QUEUED);
                Monitor.PulseAll(_lock);
                if (!_started)
                {
                    _started = true;
                    new Thread(Transfer) { IsBackground = true, Name = "BITS transfer " + _displayName }.Start();
                }
            }
        }

        public void Suspend()
        {
            lock (_lock)
            {
                if (_state == BG_JOB_STATE.BG_JOB_STATE_QUEUED
                    || _state == BG_JOB_STATE.BG_JOB_STATE_CONNECTING
                    || _state == BG_JOB_STATE.BG_JOB_STATE_TRANSFERRING)
                {
                    SetState(BG_JOB_STATE.BG_JOB_STATE_SUSPENDED);
                }
            }
        }

        public void Cancel()
        {
            lock (_lock)
            {
                if (_state == BG_JOB_STATE.BG_JOB_STATE_CANCELLED || _state == BG_JOB_STATE.BG_JOB_STATE_ACKNOWLEDGED)
                {
                    return;
                }
                Monitor.PulseAll(_lock);
                if (_localName != null)
                {
                    File.Delete(TemporaryName);
                }
                SetState(BG_JOB_STATE.BG_JOB_STATE_CANCELLED);
                Leave();
            }
        }

        public void Complete()
        {
            lock (_lock)
            {
                if (_state != BG_JOB_STATE.BG_JOB_STATE_TRANSFERRED)
                {
                    throw new InvalidOperationException("The job has not transferred its file.");
                }
                File.Delete(_localName);
                File.Move(TemporaryName, _localName);
                SetState(BG_JOB_STATE.BG_JOB_STATE_ACKNOWLEDGED);
                Leave();
            }
        }

        public void GetProgress(ref _BG_JOB_PROGRESS progress)
        {
            lock (_lock)
            {
                progress.BytesTotal = _bytesTotal;
                progress.BytesTransferred = _bytesTransferred;
            }
        }

        public void GetState(ref BG_JOB_STATE state)
        {
            lock (_lock)
            {
                state = _state;
            }
        }

        public void GetError(ref IBackgroundCopyError error)
        {
            lock (_lock)
            {
                // Real BITS reports a missing error through the HRESULT
                // BG_E_ERROR_INFORMATION_UNAVAILABLE, which interop raises as a COMException, not
                // an InvalidOperationException.
                error = _error ?? throw new InvalidOperationException("The job has no error.");
            }
        }

        public void GetDisplayName(ref string displayName)
        {
            displayName = _displayName;
        }

        public void SetDescription(string description)
        {
            _description = description;
        }

        public void GetDescription(out string description)
        {
            description = _description;
        }

        public void SetNotifyFlags(uint flags)
        {
            _notifyFlags = flags;
        }

        public void SetNotifyInterface(object callback)
        {
            _callback = callback as IBackgroundCopyCallback2;
        }

        /// <summary>
        /// proxyBypassList is ignored here, whereas real BITS sends matching hosts around the
        /// proxy; any usage other than override leaves HttpClient's default proxy in use.
        /// </summary>
        public void SetProxySettings(BG_JOB_PROXY_USAGE proxyUsage, string proxyList, string proxyBypassList)
        {
            // An override names the proxies to use; the first one is taken.
            _proxy = proxyUsage == BG_JOB_PROXY_USAGE.BG_JOB_PROXY_USAGE_OVERRIDE
                ? proxyList.Split(new[] { ' ', ';' }, StringSplitOptions.RemoveEmptyEntries)[0]
                : null;
        }

        public void SetPriority(BG_JOB_PRIORITY priority)
        {
            // Each job transfers on its own thread, so there is no queue to order.
        }

        /// <summary>
        /// Real BITS moves a job with a passing failure to TRANSIENT_ERROR and retries until this
        /// timeout runs out; the seconds are ignored here.
        /// </summary>
        public void SetNoProgressTimeout(uint seconds)
        {
            // This service never retries: every failed transfer puts the job in error at once.
        }

        public void SetProperty(BITS_JOB_PROPERTY_ID propertyId, BITS_JOB_PROPERTY_VALUE propertyValue)
        {
            // The cost flags choose between metered and unmetered networks, which are not told
            // apart here.
        }

        /// <summary>
        /// Called under the job's lock: the callbacks are queued, not called.
        /// </summary>
        private void SetState(BG_JOB_STATE state)
        {
            _state = state;
            var callback = _callback;
            var error = _error;
            if (callback == null)
            {
                return;
            }
            if ((_notifyFlags & NotifyJobModification) != 0)
            {
                Notifications.Add(() => callback.JobModification(this, 0));
            }
            if (state == BG_JOB_STATE.BG_JOB_STATE_ERROR && (_notifyFlags & NotifyJobError) != 0)
            {
                Notifications.Add(() => callback.JobError(this, error));
            }
        }

        private void Leave()
        {
            lock (BackgroundCopyManager5_0Class.Jobs)
            {
                BackgroundCopyManager5_0Class.Jobs.Remove(this);
            }
        }

        /// <summary>
        /// Called under the job's lock: waits while the job is suspended, then tells whether the
        /// transfer goes on, in the given state, or stops because the job was cancelled.
        /// </summary>
        private bool GoOn(BG_JOB_STATE state)
        {
            while (_state == BG_JOB_STATE.BG_JOB_STATE_SUSPENDED)
            {
                Monitor.Wait(_lock);
            }
            if (_state == BG_JOB_STATE.BG_JOB_STATE_CANCELLED)
            {
                return false;
            }
            if (_state != state)
            {
                SetState(state);
            }
            return true;
        }

        private void Transfer()
        {
            var context = BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_GENERAL_TRANSPORT;
            try
            {
                lock (_lock)
                {
                    if (!GoOn(BG_JOB_STATE.BG_JOB_STATE_CONNECTING))
                    {
                        return;
                    }
                }
                using (var source = OpenSource(ref context))
                {
                    FileStream target;
                    lock (_lock)
                    {
                        if (!GoOn(BG_JOB_STATE.BG_JOB_STATE_TRANSFERRING))
                        {
                            return;
                        }
                        context = BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_LOCAL_FILE;
                        target = new FileStream(TemporaryName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete);
                    }
                    using (target)
                    {
                        var buffer = new byte[81920];
                        int read;
                        do
                        {
                            context = BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_REMOTE_FILE;
                            read = source.Read(buffer, 0, buffer.Length);
                            context = BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_LOCAL_FILE;
                            lock (_lock)
                            {
                                if (!GoOn(BG_JOB_STATE.BG_JOB_STATE_TRANSFERRING))
                                {
                                    return;
                                }
                                target.Write(buffer, 0, read);
                                _bytesTransferred += (ulong)read;
                            }
                        }
                        while (read > 0);
                    }
                }
                lock (_lock)
                {
                    if (GoOn(BG_JOB_STATE.BG_JOB_STATE_TRANSFERRING))
                    {
                        SetState(BG_JOB_STATE.BG_JOB_STATE_TRANSFERRED);
                    }
                }
            }
            catch (Exception ex)
            {
                lock (_lock)
                {
                    if (_state != BG_JOB_STATE.BG_JOB_STATE_CANCELLED)
                    {
                        _error = new BackgroundCopyError(context, ex);
                        SetState(BG_JOB_STATE.BG_JOB_STATE_ERROR);
                    }
                }
            }
        }

        /// <summary>
        /// A failure to reach the server is a transport error; a missing or refused file is the
        /// remote file's.
        /// </summary>
        private Stream OpenSource(ref BG_ERROR_CONTEXT context)
        {
            var remote = new Uri(_remoteUrl);
            if (remote.IsFile)
            {
                context = BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_REMOTE_FILE;
                var file = File.OpenRead(remote.LocalPath);
                // A pipe has no length until it ends.
                _bytesTotal = file.CanSeek ? (ulong)file.Length : SizeUnknown;
                return file;
            }

            var handler = new HttpClientHandler();
            if (_proxy != null)
            {
                handler.Proxy = new WebProxy(_proxy);
            }
            var response = new HttpClient(handler).GetAsync(remote, HttpCompletionOption.ResponseHeadersRead).GetAwaiter().GetResult();
            context = BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_REMOTE_FILE;
            if (!response.IsSuccessStatusCode)
            {
                throw new HttpRequestException($"The server answered {(int)response.StatusCode} {response.ReasonPhrase}.");
            }
            _bytesTotal = (ulong?)response.Content.Headers.ContentLength ?? SizeUnknown;
            return response.Content.ReadAsStreamAsync().GetAwaiter().GetResult();
        }
    }
}
