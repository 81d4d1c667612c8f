/*
 * Sends an update check to the updater REST API and converts the reply into the app's
 * UpdateResponse. The request pairs the product name and version with machine details: the highest
 * installed .NET version, the OS version, the UI language and the process bitness. All three
 * dependencies are checked for null once, in the constructor.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using ObsaDex.Api.UpdaterApi;
using TorroTro.DownloadUpdates;
using TorroTro.Utilities;

namespace TorroTro.CheckForUpdates
{
	/// <summary>
	/// Uses generated REST updater API client from the OpenAPI-generator (https://github.com/OpenAPITools/openapi-generator)
	/// </summary>
	internal class RestCheckForUpdatesWrapper : ICheckForUpdatesWrapper
	{
		private readonly IDotNetRegistryReader _dotNetRegistryReader;
		private readonly IProductRuntimeContext _productRuntimeContext;
		private readonly IUpdaterApiClient _updaterApiClient;

		public RestCheckForUpdatesWrapper(IDotNetRegistryReader dotNetRegistryReader, IProductRuntimeContext productRuntimeContext, IUpdaterApiClient updaterApiClient)
		{
			_dotNetRegistryReader = dotNetRegistryReader ?? throw new ArgumentNullException(nameof(dotNetRegistryReader));
			_productRuntimeContext = productRuntimeContext ?? throw new ArgumentNullException(nameof(productRuntimeContext));
			_updaterApiClient = updaterApiClient ?? throw new ArgumentNullException(nameof(updaterApiClient));
		}

		public async Task<UpdateResponse> SendCheckForUpdatesRequestAsync(ProductInfo productInfo, CancellationToken cancellationToken, Uri serverUri)
		{
			try
			{
				// GetHighestDotNetVersion throws CheckForUpdatesException when no .NET install is
				// found; that exception propagates unwrapped, because only
				// UpdaterApiClientException is caught below.
				var updateResponse = await _updaterApiClient.CheckForUpdatesAsync(
					new CheckForUpdatesRequest
					{
						ProductName = productInfo.Product,
						ProductVersion = productInfo.CurrentVersion.ToString(),

						DotNetVersion = _dotNetRegistryReader.GetHighestDotNetVersion(),
						OSVersion = _productRuntimeContext.GetOSVersion(),
						ProductLanguage = _productRuntimeContext.GetProductLanguage(),
						ProductBitness = _productRuntimeContext.GetProcessBitness()
					},
					cancellationToken);

				return updateResponse.ConvertToTorroTroUpdateResponse(productInfo);
			}
			catch (UpdaterApiClientException ex)
			{
				// Client failures are rewrapped so callers handle one exception type, with the
				// original kept as the inner exception.
				throw new CheckForUpdatesException("Check for Updates failed. See inner exception for more details.", ex);
			}
		}
	}
}
