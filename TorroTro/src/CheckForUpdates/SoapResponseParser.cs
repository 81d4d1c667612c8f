/*
 * Turns an HTTP reply carrying an XML update message into an UpdateResponse. It reads the body as
 * text, takes the first NextVersion, DownloadLink, InfoLink and FileHashCode elements in a single
 * XML namespace, and adds the caller's product name and current version.
 */
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

namespace TorroTro.CheckForUpdates
{
    internal class SoapResponseParser
    {
        /// <summary>
        /// Reads the XML document in the response and parses it into an UpdateResponse object.
        /// </summary>
        internal async Task<UpdateResponse> ParseUpdateResponseMessage(HttpResponseMessage response, string productName, System.Version currentVersion)
        {
            try
            {
                var doc = XDocument.Parse(await response.Content.ReadAsStringAsync());

                XNamespace xNamespace = "http://localhost/TorroTro";

                var nextVersionString = doc.Descendants(xNamespace + "NextVersion").FirstOrDefault()?.Value;
                // A missing or malformed NextVersion leaves nextVersion null instead of throwing,
                // so callers must check it: "2.1" parses, but "2.x" or an absent element gives
                // null.
                System.Version.TryParse(nextVersionString, out var nextVersion);

                var downloadURLString = doc.Descendants(xNamespace + "DownloadLink").FirstOrDefault()?.Value;
                // Only absolute URIs are kept; a relative or absent link leaves downloadLink null.
                System.Uri.TryCreate(downloadURLString, System.UriKind.Absolute, out var downloadLink);

                var releaseNotesURLString = doc.Descendants(xNamespace + "InfoLink").FirstOrDefault()?.Value;
                System.Uri.TryCreate(releaseNotesURLString, System.UriKind.Absolute, out var releaseNotesURL);

                // The hash is passed on as raw text without checks, and is null when the element
                // is absent.
                var fileHash = doc.Descendants(xNamespace + "FileHashCode").FirstOrDefault()?.Value;
                
                return new UpdateResponse
                {
                    DownloadLink = downloadLink,
                    ReleaseNotesURL = releaseNotesURL,
                    FileHashCode = fileHash,
                    NextVersion = nextVersion,
                    CurrentVersion = currentVersion,
                    Product = productName
                };
            }
            catch (XmlException e)
            {
                // Only malformed XML is wrapped here; failures while reading the HTTP body
                // propagate unchanged.
                throw new CheckForUpdatesException("Error occurred while processing XML.", e);
            }
        }
    }
}
