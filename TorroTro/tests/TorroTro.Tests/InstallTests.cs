/*
 * Runs Updater.InstallUpdate on a copy of SampleInstaller.exe, which writes the arguments it was
 * started with to a log beside itself. The tests check those arguments, or that a hash mismatch
 * keeps the installer from starting. They also check how InstallOptions joins option strings.
 */
using System;
using System.IO;
using System.Threading;
using Xunit;

namespace TorroTro.Tests
{
    public class InstallTests
    {
        /// <summary>
        /// A copy of the installer stand-in, which records how it was started in "&lt;path&gt;.log".
        /// </summary>
        private static string Installer()
        {
            // Each test gets its own folder, so a log from another test cannot satisfy the wait.
            var installer = Path.Combine(Host.NewFolder(), "SampleApp2Update.exe");
            System.IO.File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SampleInstaller.exe"), installer);
            return installer;
        }

        [Fact]
        public void QuietInstallStartsTheInstallerQuietlyAndMarkedAsUpdated()
        {
            var installer = Installer();
            var log = installer + ".log";

            new Updater().InstallUpdate(new DownloadResult(installer, Host.Sha1(System.IO.File.ReadAllBytes(installer))), InstallOptions.Quiet);

            // The installer runs as its own process, so the test polls until its log has text.
            Assert.True(SpinWait.SpinUntil(() => System.IO.File.Exists(log) && System.IO.File.ReadAllText(log).Length > 0, Host.Timeout), "the installer did not start");
            Assert.Equal("/q /norestart SOLVOFEN_INSTALLED_BY_UPDATER=1", System.IO.File.ReadAllText(log).Trim());
        }

        [Fact]
        public void AnInstallerWithAnotherHashIsNotStarted()
        {
            var installer = Installer();

            Assert.Throws<UnableToInstallUpdateException>(() =>
                new Updater().InstallUpdate(new DownloadResult(installer, Host.Sha1(new byte[1])), InstallOptions.Quiet));
            Assert.False(System.IO.File.Exists(installer + ".log"));
        }

        [Fact]
        public void CustomAndAppendedOptionsAreJoinedWithSingleSpaces()
        {
            Assert.Equal("/a /b", InstallOptions.Custom("/a", "/b").ToString());
            // Interactive contributes /norestart and the updater marker, and the appended options
            // follow in order.
            Assert.Equal("/norestart SOLVOFEN_INSTALLED_BY_UPDATER=1 /l log.txt",
                InstallOptions.AppendOptions(InstallOptions.Interactive, "/l", "log.txt").ToString());
        }
    }
}
