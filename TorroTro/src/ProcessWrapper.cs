/*
 * Thin pass-through to Process.Start behind IProcess, so Updater launches installers through a
 * replaceable interface.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace TorroTro
{
    [ExcludeFromCodeCoverage]
    internal class ProcessWrapper : IProcess
    {
		public Process Start(string fileName, string arguments)
		{
			return Process.Start(fileName, arguments);
		}

		public Process Start(ProcessStartInfo startInfo)
		{
			return Process.Start(startInfo);
		}
	}
}
