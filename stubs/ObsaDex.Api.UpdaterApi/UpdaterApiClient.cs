// Stand-in for the maker's REST client of the update service, which is generated from the
// service's OpenAPI description and is served by no registry. It has only the members that
// TorroTro calls, and it makes the real call: the request is POSTed as JSON to the base URL joined
// with CheckForUpdatesPath, and the JSON reply is read into an UpdateResponse.
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ObsaDex.CloudServices.OAuthAccessTokenProvider;

namespace ObsaDex.CloudServices.OAuthAccessTokenProvider
{
    /// <summary>
    /// Hands out OAuth access tokens for the service's calls; none of its members is called here.
    /// </summary>
    public interface IOauth2AccessTokenProvider
    {
    }
}

namespace ObsaDex.Api.UpdaterApi
{
    public class UpdaterApiConfiguration
    {
        public UpdaterApiConfiguration(IOauth2AccessTokenProvider accessTokenProvider)
        {
            AccessTokenProvider = accessTokenProvider;
        }

        /// <summary>
        /// The only caller gives none, so no Authorization header is sent.
        /// </summary>
        internal IOauth2AccessTokenProvider AccessTokenProvider { get; }
    }

    public class CheckForUpdatesRequest
    {
        public string ProductName { get; set; }
        public string ProductVersion { get; set; }
        public string DotNetVersion { get; set; }
        public string OSVersion { get; set; }
        public string ProductLanguage { get; set; }
        public string ProductBitness { get; set; }
    }

    public class UpdateResponse
    {
        public string NextVersion { get; set; }
        public string DownloadLink { get; set; }
        public string InfoLink { get; set; }
        public string FileHashCode { get; set; }
    }

    public class UpdaterApiClientException : Exception
    {
        public UpdaterApiClientException(string message, Exception innerException = null) : base(message, innerException) { }
    }

    public interface IUpdaterApiClient
    {
        Task<UpdateResponse> CheckForUpdatesAsync(CheckForUpdatesRequest request, CancellationToken cancellationToken);
    }

    public class UpdaterApiClient : IUpdaterApiClient
    {
        internal const string CheckForUpdatesPath = "api/v1/updates/check";

        private readonly HttpClient _httpClient;

        /// <summary>
        /// The configuration holds only the token provider, which the only caller leaves out.
        /// </summary>
        public UpdaterApiClient(UpdaterApiConfiguration configuration, HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        public string BaseUrl { get; set; }

        /// <summary>
        /// A status other than success, or a reply that is not an update response, throws
        /// UpdaterApiClientException; a failed connection throws HttpRequestException.
        /// </summary>
        public async Task<UpdateResponse> CheckForUpdatesAsync(CheckForUpdatesRequest request, CancellationToken cancellationToken)
        {
            var content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
            using (var response = await _httpClient.PostAsync(BaseUrl.TrimEnd('/') + "/" + CheckForUpdatesPath, content, cancellationToken))
            {
                var reply = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    throw new UpdaterApiClientException($"The update service answered {(int)response.StatusCode}: {reply}");
                }
                try
                {
                    return JsonConvert.DeserializeObject<UpdateResponse>(reply) ?? throw new JsonSerializationException("The reply is empty.");
                }
                catch (JsonException e)
                {
                    throw new UpdaterApiClientException($"The update service's reply is not an update response: {reply}", e);
                }
            }
        }
    }
}
