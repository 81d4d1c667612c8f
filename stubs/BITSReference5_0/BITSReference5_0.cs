// Stand-in for the COM interop of Windows' Background Intelligent Transfer Service (BITS 5.0),
// which neither this machine nor a package registry has. These are the types that TorroTro's
// BitsManager uses, with only the members it calls and in the form it calls them; the service
// behind them is in BackgroundCopyManager5_0Class.cs.
namespace BITSReference5_0
{
    public enum BG_JOB_TYPE
    {
        BG_JOB_TYPE_DOWNLOAD = 0
    }

    public enum BG_JOB_STATE
    {
        BG_JOB_STATE_QUEUED = 0,
        BG_JOB_STATE_CONNECTING = 1,
        BG_JOB_STATE_TRANSFERRING = 2,
        BG_JOB_STATE_SUSPENDED = 3,
        BG_JOB_STATE_ERROR = 4,
        BG_JOB_STATE_TRANSIENT_ERROR = 5,
        BG_JOB_STATE_TRANSFERRED = 6,
        BG_JOB_STATE_ACKNOWLEDGED = 7,
        BG_JOB_STATE_CANCELLED = 8
    }

    public enum BG_ERROR_CONTEXT
    {
        BG_ERROR_CONTEXT_NONE = 0,
        BG_ERROR_CONTEXT_UNKNOWN = 1,
        BG_ERROR_CONTEXT_GENERAL_QUEUE_MANAGER = 2,
        BG_ERROR_CONTEXT_LOCAL_FILE = 4,
        BG_ERROR_CONTEXT_REMOTE_FILE = 5,
        BG_ERROR_CONTEXT_GENERAL_TRANSPORT = 6
    }

    /// <summary>
    /// The real BG_JOB_PROXY_USAGE also has PRECONFIG = 0 and NO_PROXY = 1, which this stub leaves
    /// out.
    /// </summary>
    public enum BG_JOB_PROXY_USAGE
    {
        BG_JOB_PROXY_USAGE_OVERRIDE = 2,
        BG_JOB_PROXY_USAGE_AUTODETECT = 3
    }

    /// <summary>
    /// The real BG_JOB_PRIORITY also has HIGH = 1 and NORMAL = 2, which this stub leaves out.
    /// </summary>
    public enum BG_JOB_PRIORITY
    {
        BG_JOB_PRIORITY_FOREGROUND = 0,
        BG_JOB_PRIORITY_LOW = 3
    }

    public enum BITS_JOB_PROPERTY_ID
    {
        BITS_JOB_PROPERTY_ID_COST_FLAGS = 1
    }

    public struct BITS_JOB_PROPERTY_VALUE
    {
        public uint Dword;
    }

    public struct _BG_JOB_PROGRESS
    {
        public ulong BytesTotal;
        public ulong BytesTransferred;
    }

    /// <summary>
    /// The job identifier that CreateJob hands back; nothing reads it.
    /// </summary>
    public struct GUID
    {
    }

    public interface BackgroundCopyManager5_0
    {
        void CreateJob(string displayName, BG_JOB_TYPE type, ref GUID jobId, ref IBackgroundCopyJob job);

        void EnumJobs(uint flags, out IEnumBackgroundCopyJobs jobs);
    }

    public interface IEnumBackgroundCopyJobs
    {
        void Next(uint count, ref IBackgroundCopyJob job, ref uint fetched);
    }

    public interface IBackgroundCopyJob
    {
        void AddFile(string remoteUrl, string localName);

        void Resume();

        void Suspend();

        void Cancel();

        void Complete();

        void GetProgress(ref _BG_JOB_PROGRESS progress);

        void GetState(ref BG_JOB_STATE state);

        void GetError(ref IBackgroundCopyError error);

        void GetDisplayName(ref string displayName);

        void SetDescription(string description);

        void GetDescription(out string description);

        void SetPriority(BG_JOB_PRIORITY priority);

        void SetNotifyFlags(uint flags);

        void SetNotifyInterface(object callback);

        void SetNoProgressTimeout(uint seconds);

        void SetProxySettings(BG_JOB_PROXY_USAGE proxyUsage, string proxyList, string proxyBypassList);
    }

    public interface IBackgroundCopyJob5 : IBackgroundCopyJob
    {
        void SetProperty(BITS_JOB_PROPERTY_ID propertyId, BITS_JOB_PROPERTY_VALUE propertyValue);
    }

    public interface IBackgroundCopyError
    {
        void GetError(ref BG_ERROR_CONTEXT context, ref int code);

        void GetErrorDescription(uint languageId, ref string description);
    }

    public interface IBackgroundCopyFile
    {
    }

    public interface IBackgroundCopyCallback2
    {
        void JobTransferred(IBackgroundCopyJob job);

        void JobError(IBackgroundCopyJob job, IBackgroundCopyError error);

        void JobModification(IBackgroundCopyJob job, uint reserved);

        void FileTransferred(IBackgroundCopyJob job, IBackgroundCopyFile file);
    }
}
