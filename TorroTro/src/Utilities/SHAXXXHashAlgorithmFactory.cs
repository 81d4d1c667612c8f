using System.Security.Cryptography;

namespace TorroTro.Utilities
{
	/// <summary>
	/// Each factory call returns a new algorithm instance that the caller disposes.
	/// </summary>
	internal class SHA1HashAlgorithmFactory : IHashAlgorithmFactory
	{
		public HashAlgorithm CreateHashAlgorithm()
		{
			// We currently don't care about FIPS, so using SHAOne is fine
			// ReSharper disable once InconsistentNaming
			return new SHA1CryptoServiceProvider();
		}
	}

	internal class SHA256HashAlgorithmFactory : IHashAlgorithmFactory
	{
		public HashAlgorithm CreateHashAlgorithm()
		{
			return new SHA256CryptoServiceProvider();
		}
	}
}
