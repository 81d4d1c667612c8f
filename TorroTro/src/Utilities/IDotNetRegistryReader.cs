/*
 * Declares how installed .NET versions are read through IRegistryKey; AddInstalledDotNetVersion
 * fills a collection the caller passes in rather than returning one.
 */
using TorroTro.CheckForUpdates;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TorroTro.Utilities
{
    interface IDotNetRegistryReader
    {
        string GetHighestDotNetVersion();
        IEnumerable<System.Version> GetInstalledDotNetVersions();
        void AddInstalledDotNetVersion(IRegistryKey parentKey, string subVersionName,
            Collection<System.Version> installedDotNetVersions);
    }
}
