using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using TorroTro.Utilities;

namespace TorroTro.CheckForUpdates
{
	// This class is only to be used for running tests manually and shouldn't be considered a production class.
	// Windows XP VM's have issues connecting to https endpoints, so this class was added to allow us to use a local xml file
	// which tells Check for Updates if an update is available.
	internal class LocalCheckForUpdatesWrapper : ICheckForUpdatesWrapper
	{
		internal IFile File { get; set; } = new Utilities.File();

		public async Task<UpdateResponse> SendCheckForUpdatesRequestAsync(ProductInfo productInfo, CancellationToken cancellationToken, Uri serverUri)
		{
			if (!serverUri.IsFile)
			{
				throw new CheckForUpdatesException("Expected file URI. Tried to use web URI: " + serverUri.AbsoluteUri);
			}

			var soapResponseParser = new SoapResponseParser();
			var updateResponseMessage = GetLocalUpdateResponseMessage(serverUri);

			// Parse the message.
			return await soapResponseParser.ParseUpdateResponseMessage(updateResponseMessage, productInfo?.Product, productInfo?.CurrentVersion);
		}

		/// <summary>
		/// Wraps the file text in a response message so it can go through the SOAP parser. File
		/// read failures become CheckForUpdatesException.
		/// </summary>
		internal HttpResponseMessage GetLocalUpdateResponseMessage(Uri serverUri)
		{
			try
			{
				return new HttpResponseMessage
				{
					// ReSharper disable once AssignNullToNotNullAttribute
					Content = new StringContent(File.ReadAllText(serverUri.LocalPath))
				};
			}
			catch (Exception e) when (e is ArgumentException
								 || e is FileNotFoundException
								 || e is IOException
								 || e is UnauthorizedAccessException)
			{
				throw new CheckForUpdatesException("Unable to read from given ServerUri.", e);
			}
		}
	}
}
