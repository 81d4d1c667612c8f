using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Win32;
using Xunit;

// The tests share the run's registry store, and some of them change it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TorroTro.Tests
{
    /// <summary>
    /// What the tests need of this machine: folders, files, the registry's .NET entries, and the
    /// update service at a URL.
    /// </summary>
    internal static class Host
    {
        public const string DotNetKey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP";
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);

        public static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        }

        public static byte[] Content(int length)
        {
            return Enumerable.Range(0, length).Select(i => (byte)(i * 7)).ToArray();
        }

        public static string NewFile(byte[] content, string name = "setup.exe")
        {
            var path = Path.Combine(NewFolder(), name);
            System.IO.File.WriteAllBytes(path, content);
            return path;
        }

        public static string Sha1(byte[] content)
        {
            using (var sha1 = SHA1.Create())
            {
                return BitConverter.ToString(sha1.ComputeHash(content)).Replace("-", "");
            }
        }

        /// <summary>
        /// Writes a .NET entry, e.g. v4\Full, into the run's registry store.
        /// </summary>
        public static void SetDotNet(string version, int install, string versionValue)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(DotNetKey + @"\" + version))
            {
                key.SetValue("Install", install);
                if (versionValue != null)
                {
                    key.SetValue("Version", versionValue);
                }
            }
        }

        /// <summary>
        /// The entry of a Windows machine with .NET Framework 4.8.
        /// </summary>
        public static void InstallDotNet48()
        {
            SetDotNet(@"v4\Full", 1, "4.8.09032");
        }

        public static UpdateResponse Response(string product, string link, string hash)
        {
            return new UpdateResponse
            {
                Product = product,
                CurrentVersion = new Version(1, 0),
                NextVersion = new Version(2, 0),
                DownloadLink = link == null ? null : new Uri(link),
                FileHashCode = hash
            };
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Starts the shell command and waits for it.
        /// </summary>
        public static void Shell(string command)
        {
            Process.Start(new ProcessStartInfo("sh", "-c \"" + command + "\"") { UseShellExecute = false }).WaitForExit();
        }
    }

    /// <summary>
    /// An update service of the test's own on 127.0.0.1: it answers every request with the same
    /// status and reply, and keeps the last request.
    /// </summary>
    internal sealed class TestServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public TestServer(int status, string reply)
        {
            Url = new Uri($"http://127.0.0.1:{Host.FreePort()}/");
            _listener.Prefixes.Add(Url.ToString());
            _listener.Start();
            var bytes = Encoding.UTF8.GetBytes(reply);
            Task.Run(() =>
            {
                while (_listener.IsListening)
                {
                    var context = _listener.GetContext();
                    using (var reader = new StreamReader(context.Request.InputStream))
                    {
                        Request = reader.ReadToEnd();
                    }
                    context.Response.StatusCode = status;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            });
        }

        public Uri Url { get; }

        public string Request { get; private set; }

        public IServerEnvironment Environment => ServerEnvironment.Local(Url.ToString());

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
