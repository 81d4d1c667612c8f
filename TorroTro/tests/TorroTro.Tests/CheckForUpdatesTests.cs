using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using TorroTro.CheckForUpdates;
using TorroTro.Utilities;
using Xunit;

namespace TorroTro.Tests
{
    public class CheckForUpdatesTests
    {
        /// <summary>
        /// The XML namespace of the body elements in the SOAP request and reply.
        /// </summary>
        private static readonly XNamespace Updater = "http://localhost/TorroTro";
        /// <summary>
        /// Four parts, so the tests can tell the SOAP request, which sends 2024.1.3, from the REST
        /// one, which sends 2024.1.3.77.
        /// </summary>
        private static readonly Version Installed = new Version(2024, 1, 3, 77);

        public CheckForUpdatesTests()
        {
            // xUnit builds the class anew for each test, so this entry is back after a test
            // deletes it; Host writes the Version value 4.8.09032, which the request sends as
            // 4.8.9032.
            Host.InstallDotNet48();
        }

        private static string Envelope(string result)
        {
            // Wraps the given elements in CheckForUpdatesResult inside a SOAP envelope, the form
            // every SOAP reply in these tests takes.
            return "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                + "<CheckForUpdatesResponse xmlns=\"http://localhost/TorroTro\"><CheckForUpdatesResult>"
                + result + "</CheckForUpdatesResult></CheckForUpdatesResponse></soap:Body></soap:Envelope>";
        }

        private static Task<UpdateResponse> Check(IServerEnvironment server, bool majorVersionUpdates = false)
        {
            return new Updater().CheckForUpdatesAsync(new ProductInfo("SampleApp", Installed, server, majorVersionUpdates));
        }

        [Fact]
        public async Task SoapCheckSendsTheProductAndReadsTheReply()
        {
            using (var server = new TestServer(200, Envelope("<NextVersion>2024.2.0</NextVersion><InfoLink>https://127.0.0.1/notes</InfoLink>")))
            {
                var response = await Check(server.Environment);

                var request = XDocument.Parse(server.Request);
                Assert.Equal("SampleApp", request.Descendants(Updater + "product").Single().Value);
                Assert.Equal("2024.1.3", request.Descendants(Updater + "currentVersion").Single().Value);
                Assert.Equal("4.8.9032", request.Descendants(Updater + "dotNet").Single().Value);
                Assert.Equal(new Version(2024, 2, 0), response.NextVersion);
                Assert.Equal(new Uri("https://127.0.0.1/notes"), response.ReleaseNotesURL);
                Assert.False(response.IsUpToDate());
            }
        }

        [Fact]
        public async Task RestCheckSendsTheProductAndReadsTheReply()
        {
            using (var server = new TestServer(200, "{\"NextVersion\":\"2025.0.0\",\"InfoLink\":\"https://127.0.0.1/notes\"}"))
            {
                // true asks for major version updates, which switches the request to JSON.
                var response = await Check(server.Environment, true);

                var request = JObject.Parse(server.Request);
                Assert.Equal("SampleApp", (string)request["ProductName"]);
                Assert.Equal("2024.1.3.77", (string)request["ProductVersion"]);
                Assert.Equal("4.8.9032", (string)request["DotNetVersion"]);
                Assert.Equal(new Version(2025, 0, 0), response.NextVersion);
                Assert.Equal(new Uri("https://127.0.0.1/notes"), response.ReleaseNotesURL);
                Assert.False(response.IsUpToDate());
            }
        }

        [Fact]
        public async Task LocalResponseFileIsReadAsTheReply()
        {
            var file = Host.NewFile(System.Text.Encoding.UTF8.GetBytes(Envelope(
                "<NextVersion>2024.2.0</NextVersion><DownloadLink>https://127.0.0.1/setup.exe</DownloadLink><FileHashCode>AB12</FileHashCode>")), "updateResponse.xml");

            // A file path given to Local is read as the reply; Product and CurrentVersion in the
            // response come from the ProductInfo, since the reply carries neither.
            var response = await Check(ServerEnvironment.Local(file));

            Assert.Equal(new Version(2024, 2, 0), response.NextVersion);
            Assert.Equal(new Uri("https://127.0.0.1/setup.exe"), response.DownloadLink);
            Assert.Equal("AB12", response.FileHashCode);
            Assert.Equal("SampleApp", response.Product);
            Assert.Equal(Installed, response.CurrentVersion);
        }

        [Theory]
        [InlineData(500, "<NextVersion>2024.2.0</NextVersion>", false)]
        [InlineData(200, "not XML", false)]
        [InlineData(500, "{\"NextVersion\":\"2025.0.0\"}", true)]
        [InlineData(200, "not JSON", true)]
        public async Task AFailedReplyEndsInCheckForUpdatesException(int status, string reply, bool majorVersionUpdates)
        {
            // An error status fails even with a well-formed reply, and a 200 status fails when the
            // body is not XML, or not JSON for the REST check.
            using (var server = new TestServer(status, reply))
            {
                await Assert.ThrowsAsync<CheckForUpdatesException>(() => Check(server.Environment, majorVersionUpdates));
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task AServerThatCantBeReachedEndsInCheckForUpdatesException(bool responseFile)
        {
            // The missing file lies in a fresh folder, and the port was free when FreePort
            // released it, so nothing answers at either.
            var server = responseFile
                ? ServerEnvironment.Local(Path.Combine(Host.NewFolder(), "missing.xml"))
                : ServerEnvironment.Local($"http://127.0.0.1:{Host.FreePort()}/");

            await Assert.ThrowsAsync<CheckForUpdatesException>(() => Check(server));
        }

        [Fact]
        public async Task NoDotNetInTheRegistryEndsInCheckForUpdatesException()
        {
            // Deleting the whole NDP tree, with false so that a missing key does not throw, leaves
            // no .NET entry at all.
            Registry.LocalMachine.DeleteSubKeyTree(Host.DotNetKey, false);
            using (var server = new TestServer(200, Envelope("<NextVersion>2024.2.0</NextVersion>")))
            {
                var error = await Assert.ThrowsAsync<CheckForUpdatesException>(() => Check(server.Environment));
                Assert.Equal("Could not find any dotnet installation.", error.Message);
            }
        }

        [Fact]
        public void DotNetVersionsComeFromTheVersionValueOrTheKeyNameWhenInstalled()
        {
            // v2.0.50727 has Install 1 and no Version value, so its version comes from the key
            // name without the v: 2.0.50727.
            Host.SetDotNet("v2.0.50727", 1, null);
            Host.SetDotNet("v3.5", 1, "3.5.30729.4926");
            // Install 0 keeps v9.9 out, so the highest stays the 4.8.9032 from the constructor's
            // v4\Full entry.
            Host.SetDotNet("v9.9", 0, "9.9");

            var reader = new DotNetRegistryReader();

            var versions = reader.GetInstalledDotNetVersions().ToList();
            Assert.Contains(new Version(2, 0, 50727), versions);
            Assert.Contains(new Version(3, 5, 30729, 4926), versions);
            Assert.DoesNotContain(new Version(9, 9), versions);
            Assert.Equal("4.8.9032", reader.GetHighestDotNetVersion());
        }

        [Theory]
        [InlineData(null, null)]
        [InlineData("two", "setup.exe")]
        public async Task AMissingOrMalformedVersionOrLinkGivesNullAndIsUpToDate(string nextVersion, string link)
        {
            // With null the result is empty; with "two" and "setup.exe" the version cannot be
            // parsed and the link is not absolute, and both parsers give null for each.
            var soapReply = Envelope(nextVersion == null ? "" : $"<NextVersion>{nextVersion}</NextVersion><DownloadLink>{link}</DownloadLink>");
            var soap = await new SoapResponseParser().ParseUpdateResponseMessage(
                new HttpResponseMessage { Content = new StringContent(soapReply) }, "SampleApp", Installed);
            // The REST reply's model keeps both as strings, and ConvertToTorroTroUpdateResponse
            // turns them into the same UpdateResponse type that the SOAP parser gives.
            var rest = new ObsaDex.Api.UpdaterApi.UpdateResponse { NextVersion = nextVersion, DownloadLink = link }
                .ConvertToTorroTroUpdateResponse(new ProductInfo("SampleApp", Installed));

            foreach (var response in new[] { soap, rest })
            {
                Assert.Null(response.NextVersion);
                Assert.Null(response.DownloadLink);
                Assert.True(response.IsUpToDate());
            }
        }
    }
}
