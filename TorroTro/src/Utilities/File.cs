/*
 * Passes IFile calls straight to System.IO.File, so HashUtility and LocalCheckForUpdatesWrapper
 * read files through a replaceable interface.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace TorroTro.Utilities
{
	[ExcludeFromCodeCoverage]
	internal class File : IFile
	{
		/// <summary>
		/// should not test this wrapper method
		/// </summary>
		public Stream OpenRead(string fileName)
		{
			return System.IO.File.OpenRead(fileName);
		}

		public string ReadAllText(string fileName)
		{
			return System.IO.File.ReadAllText(fileName);
		}

		public bool Exists(string path)
		{
			return System.IO.File.Exists(path);
		}
	}
}
