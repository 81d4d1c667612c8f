/*
 * Sends a product's update check to a web server as a SOAP POST and returns the parsed result.
 * SendCheckForUpdatesRequestAsync rejects file URIs and then calls
 * GetHttpRequestUpdateResponseMessage. That method serializes the envelope from BuildSoapEnvelope,
 * posts it with the injected HttpClient and throws CheckForUpdatesException on a non-success
 * status. SoapResponseParser then turns the returned message into an UpdateResponse. The registry
 * reader supplies the highest .NET version written into each envelope.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using TorroTro.Utilities;

namespace TorroTro.CheckForUpdates
{
	/// <summary>
	/// Uses a handmade HttpClient service class and XDocument parser to communicate with and parse responses from an updater service (wsdl) through the Http SOAP API
	/// </summary>
	internal class SoapCheckForUpdatesWrapper : ICheckForUpdatesWrapper
	{
		/// <summary>
		/// Queried once per envelope, for the dotNet element.
		/// </summary>
		private readonly IDotNetRegistryReader _dotNetRegistryReader;
		private readonly HttpClient _httpClient;

		public SoapCheckForUpdatesWrapper(IDotNetRegistryReader dotNetRegistryReader, HttpClient httpClient)
		{
			_dotNetRegistryReader = dotNetRegistryReader ?? throw new ArgumentNullException(nameof(dotNetRegistryReader));
			_httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
		}

		public async Task<UpdateResponse> SendCheckForUpdatesRequestAsync(ProductInfo productInfo, CancellationToken cancellationToken, Uri serverUri)
		{
			// Checked before any request is built, so a file URI never reaches the HttpClient.
			if (serverUri.IsFile)
			{
				throw new CheckForUpdatesException("Expected web URI. Tried to use file URI: " + serverUri.AbsoluteUri);
			}

			var updateResponseMessage = await GetHttpRequestUpdateResponseMessage(productInfo, cancellationToken, serverUri);

			// We have an update response message so parse it.
			var soapResponseParser = new SoapResponseParser();
			// The product and current version go to the parser together with the response message.
			return await soapResponseParser.ParseUpdateResponseMessage(updateResponseMessage, productInfo?.Product, productInfo?.CurrentVersion);
		}

		internal XElement BuildSoapEnvelope(ProductInfo productInfo)
		{
			var culture = CultureInfo.CurrentUICulture;
			XNamespace soapenv = "http://schemas.xmlsoap.org/soap/envelope/";
			XNamespace soappro = "http://localhost/TorroTro";

			// The soap prefix maps to the same namespace as soapenv, so Envelope and Body
			// serialize with the soap: prefix.
			return new XElement(soapenv + "Envelope",
				new XAttribute(XNamespace.Xmlns + "xsi", @"http://www.w3.org/2001/XMLSchema-instance"),
				new XAttribute(XNamespace.Xmlns + "xsd", @"http://www.w3.org/2001/XMLSchema"),
				new XAttribute(XNamespace.Xmlns + "soap", @"http://schemas.xmlsoap.org/soap/envelope/"),
				new XElement(soapenv + "Body",
					new XElement(soappro + "CheckForUpdates",
						new XElement(soappro + "product", productInfo.Product),
						new XElement(soappro + "currentVersion", string.Format("{0}.{1}.{2}", productInfo.CurrentVersion.Major, productInfo.CurrentVersion.Minor, productInfo.CurrentVersion.Build)),
						new XElement(soappro + "language", culture.ThreeLetterWindowsLanguageName),
						new XElement(soappro + "keyType"),
						new XElement(soappro + "key"),
						new XElement(soappro + "os", Environment.OSVersion.Version),
						new XElement(soappro + "dotNet", _dotNetRegistryReader.GetHighestDotNetVersion()),
						new XElement(soappro + "processor"),
						new XElement(soappro + "bitness", new ProductRuntimeContext().GetProcessBitness()),
						new XElement(soappro + "KeyVersion", "0")
					)
				)
			);
		}

		/// <summary>
		/// Only a success-status response is returned, and it is left undisposed for the caller.
		/// </summary>
		internal async Task<HttpResponseMessage> GetHttpRequestUpdateResponseMessage(ProductInfo productInfo, CancellationToken cancellationToken, Uri serverUri)
		{
			// XElement.ToString writes no XML declaration; the body is sent as UTF-8 text/xml.
			var content = new StringContent(BuildSoapEnvelope(productInfo).ToString(), Encoding.UTF8, "text/xml");
			// The SOAPAction header must name the operation in the same namespace as the body
			// element.
			content.Headers.Add("SOAPAction", @"http://localhost/TorroTro/CheckForUpdates");

			HttpRequestMessage httpRequestMessage = new HttpRequestMessage
			{
				Method = HttpMethod.Post,
				RequestUri = serverUri,
				Content = content
			};

			// The user agent always reports 64-bit Windows NT 10.0 whatever the real OS.
			httpRequestMessage.Headers.Add("User-Agent", string.Format("{0}/{1} (Windows NT 10.0; Win64; x64)",
				productInfo.Product, productInfo.CurrentVersion));

			// The token can abort the send, and exceptions from SendAsync propagate unchanged.
			var response = await _httpClient.SendAsync(httpRequestMessage, cancellationToken);
			// Any non-success status ends the check with an exception before parsing.
			if (!response.IsSuccessStatusCode)
			{
				response.Dispose();
				// StatusCode is a plain property, so it can still be read after Dispose.
				throw new CheckForUpdatesException(string.Format("HTTP request failed with status code: {0}", response.StatusCode));
			}

			return response;
		}
	}
}
