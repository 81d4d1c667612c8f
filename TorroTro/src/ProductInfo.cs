using System;

namespace TorroTro
{
    /// <summary>
    /// ProductInfo is provided as input for the updater.
    /// </summary>
    public class ProductInfo
    {
        /// <summary>
        /// Defaults to the live server, with major version updates disabled.
        /// </summary>
        public ProductInfo(string product, Version currentVersion) : this(product, currentVersion, TorroTro.ServerEnvironment.Live(), false) { }

        public ProductInfo(string product, Version currentVersion, IServerEnvironment serverEnvironment, bool enableMajorVersionUpdates)
        {
            // Null, empty or whitespace product names are rejected with ArgumentException.
            if (string.IsNullOrWhiteSpace(product))
            {
                throw new ArgumentException("product");
            }
            Product = product ?? throw new ArgumentNullException("product");
            // A null version throws ArgumentException rather than ArgumentNullException.
            CurrentVersion = currentVersion ?? throw new ArgumentException("currentVersion");
            // Stored as given; a null environment is not rejected here.
            ServerEnvironment = serverEnvironment;
            EnableMajorVersionUpdates = enableMajorVersionUpdates;
        }

        /// <summary>
        /// Gets the product to check updates for.
        /// </summary>
        public string Product { get; }

        /// <summary>
        /// Gets the current product version.
        /// </summary>
        public Version CurrentVersion { get; }

        /// <summary>
        /// Gets the server environment to check for updates on
        /// </summary>
        public IServerEnvironment ServerEnvironment { get; }

        /// <summary>
        /// Gets the value indicating whether major version updates are enabled
        /// </summary>
        public bool EnableMajorVersionUpdates { get; }
    }
}
