/*
 * Pairs the path of a downloaded installer with the hash it is expected to have; InstallUpdate
 * checks that hash again before launching the file, and ToString lists both values.
 */
using System.Diagnostics.CodeAnalysis;

namespace TorroTro
{
    public sealed class DownloadResult
    {
        public DownloadResult(string installerPath, string fileHashCode)
        {
            InstallerPath = installerPath;
            FileHashCode = fileHashCode;
        }

        public string InstallerPath { get; }
        public string FileHashCode { get; }

        [ExcludeFromCodeCoverage]
        public override string ToString()
        {
            return
                "Download Result:\n" +
                $"  Installer Path: {InstallerPath}\n" +
                $"  File Hash Code: {FileHashCode}\n";
        }
    }
}
