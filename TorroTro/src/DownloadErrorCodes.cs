/*
 * Download failure categories; NoError is the first member, so it is the enum's default value, 0.
 */
namespace TorroTro
{
    public enum DownloadErrorCodes
    {
        NoError,
        UnknownError,
        DownloadApiError,
        DownloadServerConnectionError,
        DownloadLocalFileError,
        DownloadRemoteFileError,
        InvalidHashcodeError,
        MeteredConnectionError,
        DownloadServerSSLCertificateInvalid,
        DownloadConnectionErrorLikelyFromOfflineOrPortBlocking
    }
}
