/*
 * Runs ExtraSteps.exe under mono as a child process and checks what it leaves in a registry store
 * on disk. Each test gets a fresh store through _registry and passes it as MONO_REGISTRY_PATH.
 * Register seeds uninstall keys of earlier builds before a run, Run puts a chosen folder ahead on
 * PATH so that an msiexec.exe there is found first, and UninstallKey and ClassesRootValue read the
 * store back afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using SnagitBA;
using Xunit;

namespace ExtraSteps.Tests
{
    /// <summary>
    /// Runs the built ExtraSteps.exe under mono as an installer does, each run with a registry
    /// store and a PATH of its own.
    /// </summary>
    public class ProgramTests
    {
        private const string InstallDir = @"InstallDir=C:\Program Files\App";
        private const string Editor = @"C:\Program Files\App\SnagitEditor.exe";

        /// <summary>
        /// xUnit makes a new instance for each test, so every test starts with its own empty store
        /// folder.
        /// </summary>
        private readonly string _registry = NewFolder();

        private static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        }

        /// <summary>
        /// Climbs from the test output folder through its parents until one holds
        /// stubs/msiexec.exe, and gives that stubs folder.
        /// </summary>
        private static string Stubs()
        {
            var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(folder.FullName, "stubs", "msiexec.exe")))
            {
                folder = folder.Parent;
            }
            return Path.Combine(folder.FullName, "stubs");
        }

        /// <summary>
        /// Keys are folders under the store with lower-case names, so the product code is
        /// lower-cased to land on the same folder.
        /// </summary>
        private string UninstallKey(string productCode)
        {
            return Path.Combine(_registry, "LocalMachine/software/microsoft/windows/currentversion/uninstall", productCode.ToLowerInvariant());
        }

        /// <summary>
        /// values.xml holds the key's values; the one written here is the string UninstallString,
        /// MsiExec.exe /X followed by the product code.
        /// </summary>
        private void Register(string productCode)
        {
            Directory.CreateDirectory(UninstallKey(productCode));
            File.WriteAllText(Path.Combine(UninstallKey(productCode), "values.xml"),
                $"<values>\n<value name=\"UninstallString\"\ntype=\"string\">MsiExec.exe /X{productCode}</value>\n</values>\n");
        }

        /// <summary>
        /// A value of a key under HKEY_CLASSES_ROOT, or null when it is not there.
        /// </summary>
        private string ClassesRootValue(string key, string name = "")
        {
            // The name "" picks the key's default value; null also comes back when the file exists
            // but has no value of that name.
            var values = Path.Combine(_registry, "ClassesRoot", key, "values.xml");
            return File.Exists(values)
                ? XDocument.Load(values).Root.Elements("value").FirstOrDefault(v => (string)v.Attribute("name") == name)?.Value
                : null;
        }

        private int Run(string path, params string[] args)
        {
            // Each argument is wrapped in double quotes, so InstallDir=C:\Program Files\App
            // arrives as one argument despite its space; the working directory is the test output
            // folder, where ExtraSteps.exe is looked up.
            var startInfo = new ProcessStartInfo("mono", "ExtraSteps.exe " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory
            };
            startInfo.EnvironmentVariables["MONO_REGISTRY_PATH"] = _registry;
            startInfo.EnvironmentVariables["PATH"] = path + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH");
            using (var process = Process.Start(startInfo))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        [Fact]
        public void InstallRemovesTheEarlierBuildsThroughMsiexecThenRegistersTheProtocol()
        {
            Register(Constants.ProductCode24_3_9);
            Register(Constants.ProductCode24_0_0);

            Assert.Equal(0, Run(Stubs(), "ExtraStepsState=install", InstallDir));

            Assert.False(Directory.Exists(UninstallKey(Constants.ProductCode24_3_9)));
            Assert.False(Directory.Exists(UninstallKey(Constants.ProductCode24_0_0)));
            // InstallDir=C:\Program Files\App gives the editor path C:\Program
            // Files\App\SnagitEditor.exe, which is used for the icon and, quoted and followed by
            // "%1", for the open command.
            Assert.Equal("URL:Snagit Protocol", ClassesRootValue("obsadexsnagit"));
            Assert.Equal("", ClassesRootValue("obsadexsnagit", "URL Protocol"));
            Assert.Equal(Editor, ClassesRootValue("obsadexsnagit/defaulticon"));
            Assert.Equal("\"" + Editor + "\" \"%1\"", ClassesRootValue("obsadexsnagit/shell/open/command"));
        }

        [Fact]
        public void AFailedRemovalExitsWith1BeforeTheProtocolIsRegistered()
        {
            // Only this folder goes ahead of PATH, so this script, which exits with 1603, is the
            // msiexec.exe that runs.
            var bin = NewFolder();
            var msiexec = Path.Combine(bin, "msiexec.exe");
            File.WriteAllText(msiexec, "#!/bin/sh\nexit 1603\n");
            Process.Start("chmod", "+x " + msiexec).WaitForExit();
            Register(Constants.ProductCode24_3_9);

            Assert.Equal(1, Run(bin, "ExtraStepsState=install", InstallDir));

            Assert.Null(ClassesRootValue("obsadexsnagit"));
        }

        [Fact]
        public void AnotherStateRegistersTheProtocolWithoutRemovingEarlierBuilds()
        {
            Register(Constants.ProductCode24_3_9);

            Assert.Equal(0, Run(Stubs(), "ExtraStepsState=repair", InstallDir));

            Assert.True(Directory.Exists(UninstallKey(Constants.ProductCode24_3_9)));
            Assert.Equal(Editor, ClassesRootValue("obsadexsnagit/defaulticon"));
        }

        [Fact]
        public void AnArgumentWithoutOneEqualsSignIsDropped()
        {
            Register(Constants.ProductCode24_3_9);

            // ExtraStepsState and install come as two arguments with no equals sign, and
            // InstallDir=C:\a=b has two, so all three are dropped: with no state and no install
            // folder nothing is removed or registered, yet the exit code is 0.
            Assert.Equal(0, Run(Stubs(), "ExtraStepsState", "install", @"InstallDir=C:\a=b"));

            Assert.True(Directory.Exists(UninstallKey(Constants.ProductCode24_3_9)));
            Assert.Null(ClassesRootValue("obsadexsnagit"));
        }
    }
}
