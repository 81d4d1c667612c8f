/*
 * Maps the external UpdaterApi response onto the SDK's own UpdateResponse, taking the current
 * version and product name from the caller's ProductInfo rather than from the reply.
 */
using ObsaDex.Api.UpdaterApi;

namespace TorroTro.CheckForUpdates
{
    static class UpdaterApiExtensions
    {
        internal static UpdateResponse ConvertToTorroTroUpdateResponse(this ObsaDex.Api.UpdaterApi.UpdateResponse updateResponse, ProductInfo productInfo)
        {
            // Unparsable version text yields a null NextVersion, and non-absolute links yield null
            // URIs, as in the SOAP parser.
            System.Version.TryParse(updateResponse.NextVersion, out var nextVersion);
            
            System.Uri.TryCreate(updateResponse.DownloadLink, System.UriKind.Absolute, out var downloadLink);
            System.Uri.TryCreate(updateResponse.InfoLink, System.UriKind.Absolute, out var releaseNotesURL);
            
            return new UpdateResponse
            {
                NextVersion = nextVersion,
                DownloadLink = downloadLink,
                ReleaseNotesURL = releaseNotesURL,
                FileHashCode = updateResponse.FileHashCode,
                CurrentVersion = productInfo.CurrentVersion,
                Product = productInfo.Product
            };
        }
    }
}
