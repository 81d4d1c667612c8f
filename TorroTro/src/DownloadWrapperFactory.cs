/*
 * Creates a new BITS-backed download wrapper on each call, one for each download Updater starts.
 */
using TorroTro.DownloadUpdates;

namespace TorroTro
{
    class DownloadWrapperFactory : IDownloadWrapperFactory
    {
        public IDownloadWrapper CreateDownloadWrapper()
        {
            return new BitsDownloadWrapper();
        }
    }
}
