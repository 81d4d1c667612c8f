using System;
using System.Threading;
using System.Threading.Tasks;

namespace TorroTro.CheckForUpdates
{
    /// <summary>
    /// One implementation per server protocol; the factory chooses which one based on the server
    /// URI.
    /// </summary>
    interface ICheckForUpdatesWrapper
    {
        /// <summary>
        /// This method sets up a message to request a NextVersion an update is compatible with. Returns an UpdateResponse object.
        /// </summary>
        /// <param name="productInfo">The ProductInfo object from which we wish to retrieve information.</param>
        /// <param name="serverUri">This uri is the location of the soap server we are contacting in order to send an update request.</param>
        /// <param name="cancellationToken">Required so TorroTroSDK can cancel a CheckForUpdates call.</param>
        Task<UpdateResponse> SendCheckForUpdatesRequestAsync(ProductInfo productInfo, CancellationToken cancellationToken, Uri serverUri);
    }
}
