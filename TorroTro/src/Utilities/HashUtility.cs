using System;
using System.IO;

namespace TorroTro.Utilities
{
	/// <summary>
	/// A utility api used to create hashes through a file path.  This should be used to generate
	/// hashes and compare them against an expected hash.
	/// </summary>
	internal sealed class HashUtility : IHashUtility
	{
		private readonly IFile _file;
		private readonly IHashAlgorithmFactory _hashAlgorithmFactory;

		public HashUtility(IFile file, IHashAlgorithmFactory hashAlgorithmFactory)
		{
			_file = file ?? throw new ArgumentNullException(nameof(file));
			_hashAlgorithmFactory = hashAlgorithmFactory ?? throw new ArgumentNullException(nameof(hashAlgorithmFactory));
		}

		/// <summary>
		/// Computes the hash for a file specified by filename.
		/// 
		/// File must be existing, asserted before calling.
		/// 
		/// This will close the file stream.
		/// </summary>
		/// <param name="fileName">the full path + file name with extension</param>
		/// <returns>the file hash</returns>
		public string ComputeHash(string fileName)
		{
			using (var hashAlgorithm = _hashAlgorithmFactory.CreateHashAlgorithm())
			{
				if (fileName == null)
				{
					throw new ArgumentNullException(nameof(fileName));
				}

				// Opens for reading; a missing file throws from here.
				var fileStream = _file.OpenRead(fileName);
				try
				{
					// ReSharper disable once AssignNullToNotNullAttribute
					return BitConverter.ToString(hashAlgorithm.ComputeHash(fileStream)).Replace("-", "");
				}
				finally
				{
					fileStream.Close();
				}
			}
		}

		public void AssertFileHasExpectedHash(string fileName, string expectedHash)
		{
			var actualHash = ComputeHash(fileName);
			// Compares ignoring case, so a lowercase expected hash still matches the uppercase
			// result.
			if (string.Compare(expectedHash, actualHash, true) != 0)
			{
				throw new InvalidHashException("The file at the path " + fileName +
				                               " did not have the expected Hash. Hash was " + actualHash +
				                               ", but expected " + expectedHash + ".");
			}
		}
	}
}
