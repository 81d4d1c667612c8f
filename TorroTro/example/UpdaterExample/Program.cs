using System;
using System.Threading.Tasks;
using TorroTro;

namespace UpdaterExample
{
    /// <summary>
    /// Checks for an update, downloads it, verifies it and starts its installer:
    ///   UpdaterExample &lt;product&gt; &lt;currentVersion&gt; &lt;server&gt; &lt;downloadFolder&gt; [--major]
    /// where server is a response file's path or the update service's URL, and --major checks for
    /// major version updates (the REST service).
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 4)
            {
                Console.Error.WriteLine("usage: UpdaterExample <product> <currentVersion> <server> <downloadFolder> [--major]");
                return 2;
            }
            // Local takes any URI and gives it for both APIs, so it serves the service's URL too.
            var server = ServerEnvironment.Local(Uri.TryCreate(args[2], UriKind.Absolute, out var url) && !url.IsFile
                ? args[2]
                : System.IO.Path.GetFullPath(args[2]));
            var productInfo = new ProductInfo(args[0], Version.Parse(args[1]), server, args.Length > 4 && args[4] == "--major");
            try
            {
                return RunAsync(productInfo, args[3]).GetAwaiter().GetResult();
            }
            catch (Exception e) when (e is CheckForUpdatesException || e is UnableToInstallUpdateException)
            {
                Console.Error.WriteLine($"{e.GetType().Name}: {e.Message} {e.InnerException?.Message}");
                return 1;
            }
        }

        private static async Task<int> RunAsync(ProductInfo productInfo, string downloadFolder)
        {
            var updater = new Updater();
            var response = await updater.CheckForUpdatesAsync(productInfo);
            Console.WriteLine(response);
            if (response.IsUpToDate())
            {
                Console.WriteLine("Up to date.");
                return 0;
            }

            var downloaded = new TaskCompletionSource<object>();
            updater.DownloadCompleted += (sender, e) => downloaded.TrySetResult(e.Result);
            updater.DownloadError += (sender, e) => downloaded.TrySetResult(e.Result);
            var progress = new Progress<int>(percent => Console.WriteLine($"Downloaded {percent}%"));
            await updater.StartDownloadAsync(new DownloadOptions(downloadFolder), response, progress);

            var outcome = await downloaded.Task;
            Console.WriteLine(outcome);
            if (!(outcome is DownloadResult result))
            {
                return 1;
            }
            updater.InstallUpdate(result, InstallOptions.Quiet);
            Console.WriteLine("The installer was started.");
            return 0;
        }
    }
}
