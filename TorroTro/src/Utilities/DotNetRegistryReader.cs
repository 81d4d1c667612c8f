/*
 * Finds the installed .NET Framework versions by reading the NDP registry key under HKLM and
 * reports the highest one. The key is opened once, in the constructor. If the key is missing, no
 * versions are found and GetHighestDotNetVersion throws CheckForUpdatesException. Access goes
 * through IRegistryKey, so DotnetRegistryKey can be replaced.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Win32;
using TorroTro.CheckForUpdates;

namespace TorroTro.Utilities
{
	internal class DotNetRegistryReader : IDotNetRegistryReader
	{
		internal IRegistryKey DotnetRegistryKey;
		public DotNetRegistryReader()
		{
			RegistryKey dotnetRegistryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP");
			if (dotnetRegistryKey != null)
			{
				DotnetRegistryKey = new RegistryKeyWrapper(dotnetRegistryKey);
			}
		}

		public string GetHighestDotNetVersion()
		{
			IEnumerable<Version> installedDotNetVersions = GetInstalledDotNetVersions();
			if ((installedDotNetVersions?.Count() ?? 0) == 0)
			{
				throw new CheckForUpdatesException("Could not find any dotnet installation.");
			}

			// Parsing drops leading zeros, so a registry value of 4.8.04084 is returned as
			// 4.8.4084.
			return installedDotNetVersions.Max().ToString();
		}

		public IEnumerable<Version> GetInstalledDotNetVersions()
		{
			var installedDotNetVersions = new Collection<Version>();

			if (DotnetRegistryKey == null)
			{
				return installedDotNetVersions;
			}

			// Each version key is checked, along with its Client and Full children; a version
			// found at several levels is kept only once.
			var subKeyNames = DotnetRegistryKey.GetSubKeyNames();
			foreach (var keyName in subKeyNames)
			{
				this.AddInstalledDotNetVersion(DotnetRegistryKey.OpenSubKey(keyName), keyName, installedDotNetVersions);

				var subKey = DotnetRegistryKey.OpenSubKey(keyName);
				if (subKey == null)
				{
					continue;
				}

				this.AddInstalledDotNetVersion(subKey.OpenSubKey("Client"), keyName, installedDotNetVersions);
				this.AddInstalledDotNetVersion(subKey.OpenSubKey("Full"), keyName, installedDotNetVersions);
			}

			return installedDotNetVersions;
		}

		/// <summary>
		/// A key counts only when its Install value reads "1". The Version value is preferred;
		/// otherwise the key name with every v removed is parsed, so v3.5 gives 3.5. A name such as
		/// v4 adds nothing, because Version needs at least two parts.
		/// </summary>
		public void AddInstalledDotNetVersion(IRegistryKey parentKey, string subVersionName, Collection<Version> installedDotNetVersions)
		{
			if (parentKey == null || Convert.ToString(parentKey.GetValue("Install"), System.Globalization.CultureInfo.InvariantCulture) != "1")
			{
				return;
			}

			if (!Version.TryParse(Convert.ToString(parentKey.GetValue("Version"), System.Globalization.CultureInfo.InvariantCulture), out Version version))
			{
				if (!Version.TryParse(subVersionName.Replace("v", ""), out version))
				{
					return;
				}
			}

			if (!installedDotNetVersions.Contains(version))
			{
				installedDotNetVersions.Add(version);
			}
		}
	}
}
