using System;
using ObsaDex.Api.UpdaterApi;
using ObsaDex.CloudServices.OAuthAccessTokenProvider;

namespace TorroTro.CheckForUpdates
{
	internal class CheckForUpdatesWrapperFactory : ICheckForUpdatesWrapperFactory
	{
		public ICheckForUpdatesWrapper Create(Uri serverUri, bool enableMajorVersionUpdates)
		{
			// A file URI switches to reading a local response file instead of a server.
			if (serverUri.IsFile)
			{
				return new LocalCheckForUpdatesWrapper();
			}

			var dotNetRegistryReader = new Utilities.DotNetRegistryReader();
			var httpClient = new System.Net.Http.HttpClient();

			// Use REST when we want to check for major version updates
			if (enableMajorVersionUpdates)
			{
				// No access token provider is given, so requests go without OAuth authorization.
				var updaterApiConfiguration = new UpdaterApiConfiguration((IOauth2AccessTokenProvider)null);
				var updaterApiClient = new UpdaterApiClient(updaterApiConfiguration, httpClient)
				{
					BaseUrl = serverUri.ToString()
				};

				// Without major version updates, the SOAP path is used below.
				return new RestCheckForUpdatesWrapper(dotNetRegistryReader, new ProductRuntimeContext(), updaterApiClient);
			}

			// Use SOAP when we don't want to check for major version updates (like for Snagit 14)
			return new SoapCheckForUpdatesWrapper(dotNetRegistryReader, httpClient);
		}
	}
}
