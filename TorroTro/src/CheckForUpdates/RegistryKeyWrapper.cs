/*
 * Wraps a Win32 RegistryKey behind IRegistryKey and passes each call straight through.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Win32;

namespace TorroTro.CheckForUpdates
{
	[ExcludeFromCodeCoverage]
	internal class RegistryKeyWrapper : IRegistryKey
	{
		private readonly RegistryKey _registryKey;

		public RegistryKeyWrapper(RegistryKey registryKey)
		{
			_registryKey = registryKey;
		}

		public string[] GetSubKeyNames()
		{
			return _registryKey.GetSubKeyNames();
		}

		public object GetValue(string name)
		{
			return _registryKey.GetValue(name);
		}

		public IRegistryKey OpenSubKey(string name)
		{
			var subKey = _registryKey.OpenSubKey(name);
			// A missing subkey yields null rather than a wrapper, so callers must null-check.
			return subKey != null ? new RegistryKeyWrapper(subKey) : null;
		}
	}
}
