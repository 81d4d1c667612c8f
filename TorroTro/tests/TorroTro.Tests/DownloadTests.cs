/*
 * Starts downloads through Updater.StartDownloadAsync from file: URLs, which the BITS service
 * classes transfer. It then waits for the outcome carried by the DownloadCompleted or
 * DownloadError event. The constructor links both events to one task, and Outcome<T> waits for
 * that task and checks that its result is a DownloadResult or a DownloadError. The tests cover a
 * full transfer, pausing, resuming and cancelling a transfer fed through a named pipe, hash and
 * local file failures, a file already in place, and responses refused at the start.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace TorroTro.Tests
{
    /// <summary>
    /// Downloads through Updater and the BITS service stand-in. Each test has a product of its own,
    /// since the service keeps its jobs by name across updaters.
    /// </summary>
    public class DownloadTests
    {
        private readonly Updater _updater = new Updater();
        private readonly Task<object> _outcome;

        public DownloadTests()
        {
            var outcome = new TaskCompletionSource<object>();
            _updater.DownloadCompleted += (sender, e) => outcome.TrySetResult(e.Result);
            // TrySetResult keeps the first outcome and ignores any later event, so a second event
            // cannot throw inside the updater.
            _updater.DownloadError += (sender, e) => outcome.TrySetResult(e.Result);
            _outcome = outcome.Task;
        }

        private T Outcome<T>()
        {
            // Waits at most Host.Timeout, 20 seconds, then fails the test instead of hanging.
            Assert.True(_outcome.Wait(Host.Timeout), "the download did not end");
            return Assert.IsType<T>(_outcome.Result);
        }

        private class Reports : IProgress<int>
        {
            public readonly ManualResetEventSlim Received = new ManualResetEventSlim();

            public void Report(int value)
            {
                Received.Set();
            }
        }

        [Fact]
        public async Task ADownloadWithTheRightHashCompletesInTheDownloadFolder()
        {
            var content = Host.Content(300000);
            var folder = Host.NewFolder();

            await _updater.StartDownloadAsync(new DownloadOptions(folder),
                Host.Response("Download", new Uri(Host.NewFile(content)).AbsoluteUri, Host.Sha1(content)));

            var result = Outcome<DownloadResult>();
            // The installer name is the product followed by 2Update.exe, here Download2Update.exe
            // in the download folder.
            Assert.Equal(Path.Combine(folder, "Download2Update.exe"), result.InstallerPath);
            Assert.Equal(content, System.IO.File.ReadAllBytes(result.InstallerPath));
            Assert.Equal(Host.Sha1(content), result.FileHashCode);
        }

        [Fact]
        public async Task PauseResumeAndCancelActOnARunningDownload()
        {
            // 4 << 20 is 4 MiB, far more than a pipe's buffer holds, so once the reader stops,
            // writing the rest blocks.
            var content = Host.Content(4 << 20);
            var folder = Host.NewFolder();
            var pipe = Path.Combine(Host.NewFolder(), "setup.exe");
            // A named pipe gives a source the test controls: the download reads only what the test
            // writes into it.
            Host.Shell($"mkfifo '{pipe}'");
            var progress = new Reports();
            await _updater.StartDownloadAsync(new DownloadOptions(folder), Host.Response("Pipe", new Uri(pipe).AbsoluteUri, Host.Sha1(content)), progress);

            // A writer of its own feeds the pipe, so the download runs until the test ends it.
            using (var feed = Process.Start(new ProcessStartInfo("sh", $"-c \"cat > '{pipe}'\"") { UseShellExecute = false, RedirectStandardInput = true }))
            {
                // Opening a pipe for reading waits until a writer opens it, so the transfer can
                // only start once cat runs.
                var input = feed.StandardInput.BaseStream;
                input.Write(content, 0, 1000);
                input.Flush();
                // A file appears in the download folder once the transfer creates its temporary
                // file, so the transfer is running before it is paused.
                Assert.True(SpinWait.SpinUntil(() => Directory.GetFiles(folder).Any(), Host.Timeout), "the download did not start");

                _updater.PauseDownloadingUpdate();
                var rest = Task.Run(() => input.Write(content, 1000, content.Length - 1000));
                // While paused nothing reads the pipe, so the write of the remaining bytes must
                // still be running after 500 ms.
                Assert.NotSame(rest, await Task.WhenAny(rest, Task.Delay(500)));
                Assert.True(progress.Received.IsSet, "no progress was reported");
                _updater.ResumeDownloadingUpdate();
                Assert.Same(rest, await Task.WhenAny(rest, Task.Delay(Host.Timeout)));

                _updater.CancelDownloadingUpdate();
                // Cancelling removes the partial file, leaving the folder empty; closing the input
                // afterwards lets cat end.
                Assert.Empty(Directory.GetFiles(folder));
                feed.StandardInput.Close();
            }
        }

        [Theory]
        [InlineData(false, true, DownloadErrorCodes.InvalidHashcodeError)]
        [InlineData(true, false, DownloadErrorCodes.DownloadLocalFileError)]
        public async Task ADownloadThatFailsEndsInDownloadError(bool rightHash, bool folderExists, DownloadErrorCodes expected)
        {
            var content = Host.Content(1000);
            // Path.Combine with "" gives the folder itself, so only the false case points at a
            // missing subfolder.
            var folder = Path.Combine(Host.NewFolder(), folderExists ? "" : "missing");

            await _updater.StartDownloadAsync(new DownloadOptions(folder),
                Host.Response("Failing" + expected, new Uri(Host.NewFile(content)).AbsoluteUri, rightHash ? Host.Sha1(content) : Host.Sha1(new byte[1])));

            Assert.Equal(expected, Outcome<DownloadError>().DownloadErrorCode);
        }

        [Fact]
        public async Task AFileAlreadyDownloadedWithTheRightHashCompletesWithoutATransfer()
        {
            var content = Host.Content(1000);
            var folder = Host.NewFolder();
            var downloaded = Path.Combine(folder, "Present2Update.exe");
            // The file already in place has the right hash under the installer name, while the
            // link points at ten zero bytes, so an unchanged file and a false result show that
            // nothing was transferred.
            System.IO.File.WriteAllBytes(downloaded, content);

            var started = await _updater.StartDownloadAsync(new DownloadOptions(folder),
                Host.Response("Present", new Uri(Host.NewFile(new byte[10])).AbsoluteUri, Host.Sha1(content)));

            Assert.False(started);
            Assert.Equal(downloaded, Outcome<DownloadResult>().InstallerPath);
            Assert.Equal(content, System.IO.File.ReadAllBytes(downloaded));
        }

        [Theory]
        [InlineData(null, false)]
        [InlineData("AB12", true)]
        public async Task AResponseThatCantBeDownloadedIsRefused(string hash, bool httpLink)
        {
            var link = httpLink ? "http://127.0.0.1/setup.exe" : new Uri(Host.NewFile(new byte[1])).AbsoluteUri;

            await Assert.ThrowsAsync<ArgumentException>(() =>
                _updater.StartDownloadAsync(new DownloadOptions(Host.NewFolder()), Host.Response("Refused", link, hash)));
        }
    }
}
