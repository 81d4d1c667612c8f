// Stand-in for the maker's update service, whose hosts can't be reached here. It listens on
// 127.0.0.1 at the port given and answers, from the catalog file given, the two checks that
// TorroTro makes: the SOAP CheckForUpdates (POSTed to any path) with the newest newer release of
// the same major version and the SHA-1 of its installer, and the REST check (POSTed as JSON to
// RestPath) with the newest newer release of any major version and the SHA-256 of its installer.
// A request it can't read gets 400.
//   UpdateServer <port> <catalog>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UpdateServer
{
    static class Program
    {
        private const string RestPath = "/api/v1/updates/check";
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Updater = "http://localhost/TorroTro";

        private class Release
        {
            public string Product;
            public Version Version;
            public string Installer;
            public string InfoLink;
        }

        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: UpdateServer <port> <catalog>");
                return 2;
            }
            var catalog = ReadCatalog(args[1]);
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{int.Parse(args[0])}/");
            listener.Start();
            Console.WriteLine($"Update service stand-in on http://127.0.0.1:{args[0]}/ with {catalog.Count} releases");
            while (true)
            {
                Answer(listener.GetContext(), catalog);
            }
        }

        /// <summary>
        /// One release a line: product, version, installer file (relative to the catalog) and
        /// release-notes URL; empty lines and lines starting with # are left out.
        /// </summary>
        private static List<Release> ReadCatalog(string path)
        {
            var folder = Path.GetDirectoryName(Path.GetFullPath(path));
            return File.ReadAllLines(path)
                .Where(line => line.Trim().Length > 0 && !line.StartsWith("#"))
                .Select(line => line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                .Select(fields => new Release
                {
                    Product = fields[0],
                    Version = Version.Parse(fields[1]),
                    Installer = Path.Combine(folder, fields[2]),
                    InfoLink = fields[3]
                })
                .ToList();
        }

        private static void Answer(HttpListenerContext context, List<Release> catalog)
        {
            string request;
            using (var reader = new StreamReader(context.Request.InputStream))
            {
                request = reader.ReadToEnd();
            }
            var status = 200;
            string reply, type;
            try
            {
                if (context.Request.Url.AbsolutePath == RestPath)
                {
                    reply = RestReply(request, catalog);
                    type = "application/json";
                }
                else
                {
                    reply = SoapReply(request, catalog);
                    type = "text/xml; charset=utf-8";
                }
            }
            catch (Exception e) when (e is XmlException || e is JsonException || e is InvalidDataException)
            {
                status = 400;
                reply = e.Message;
                type = "text/plain";
            }
            Console.WriteLine($"{context.Request.HttpMethod} {context.Request.Url.AbsolutePath}: {status}");
            var bytes = Encoding.UTF8.GetBytes(reply);
            context.Response.StatusCode = status;
            context.Response.ContentType = type;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static string SoapReply(string request, List<Release> catalog)
        {
            var check = XDocument.Parse(request).Descendants(Updater + "CheckForUpdates").FirstOrDefault()
                ?? throw new InvalidDataException("The request holds no CheckForUpdates.");
            var current = ReadVersion((string)check.Element(Updater + "currentVersion"));
            var release = Newest(catalog, (string)check.Element(Updater + "product"), current, true);
            var result = new XElement(Updater + "CheckForUpdatesResult");
            if (release != null)
            {
                result.Add(
                    new XElement(Updater + "NextVersion", release.Version),
                    new XElement(Updater + "DownloadLink", new Uri(release.Installer).AbsoluteUri),
                    new XElement(Updater + "InfoLink", release.InfoLink),
                    new XElement(Updater + "FileHashCode", Hash(release, SHA1.Create())));
            }
            return new XElement(Soap + "Envelope",
                new XAttribute(XNamespace.Xmlns + "soap", Soap),
                new XElement(Soap + "Body",
                    new XElement(Updater + "CheckForUpdatesResponse", result))).ToString();
        }

        private static string RestReply(string request, List<Release> catalog)
        {
            var check = JObject.Parse(request);
            var current = ReadVersion((string)check["ProductVersion"]);
            var release = Newest(catalog, (string)check["ProductName"], current, false);
            return release == null ? "{}" : JsonConvert.SerializeObject(new
            {
                NextVersion = release.Version.ToString(),
                DownloadLink = new Uri(release.Installer).AbsoluteUri,
                release.InfoLink,
                FileHashCode = Hash(release, SHA256.Create())
            });
        }

        private static Version ReadVersion(string version)
        {
            return Version.TryParse(version, out var parsed) ? parsed : throw new InvalidDataException($"'{version}' is not a version.");
        }

        private static Release Newest(List<Release> catalog, string product, Version current, bool sameMajorVersion)
        {
            return catalog
                .Where(release => release.Product == product && release.Version > current
                    && (!sameMajorVersion || release.Version.Major == current.Major))
                .OrderByDescending(release => release.Version)
                .FirstOrDefault();
        }

        private static string Hash(Release release, HashAlgorithm algorithm)
        {
            using (algorithm)
            {
                return BitConverter.ToString(algorithm.ComputeHash(File.ReadAllBytes(release.Installer))).Replace("-", "");
            }
        }
    }
}
