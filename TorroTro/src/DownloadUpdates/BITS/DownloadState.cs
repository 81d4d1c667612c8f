/*
 * States a download can be in; IDLE is the default value.
 */
namespace TorroTro.DownloadUpdates.BITS
{
    enum DownloadState
    {
        IDLE,
        CANCELED,
        ERROR,
        DOWNLOADING,
        PAUSED,
        COMPLETE
    }
}
