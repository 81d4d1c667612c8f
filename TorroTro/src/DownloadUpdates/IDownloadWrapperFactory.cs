namespace TorroTro.DownloadUpdates
{
    /// <summary>
    /// Lets tests supply a fake download wrapper in place of BITS.
    /// </summary>
    interface IDownloadWrapperFactory
    {
        /// <summary>
        /// Explicitly creates a simple wrapper object around a BITS download wrapper.
        /// </summary>
        IDownloadWrapper CreateDownloadWrapper();
    }
}
