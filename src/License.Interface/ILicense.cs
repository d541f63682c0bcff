namespace PELDEBEX.ServerCluster.License
{
    /// <summary>
    /// The license object that the local license service (Jess) serves over remoting.
    /// </summary>
    public interface ILicense
    {
        /// <summary>
        /// Gets the content of the license file.
        /// </summary>
        LicenseFileItem LicenseFileItem { get; }

        /// <summary>
        /// Validates whether the license allows the given amount of users.
        /// </summary>
        /// <param name="amount">The amount of users.</param>
        /// <returns>True if the amount is allowed.</returns>
        bool ValidateUserLimit(int amount);

        /// <summary>
        /// Determines whether the license includes the server feature.
        /// </summary>
        /// <param name="serverFeatureType">The server feature.</param>
        /// <returns>True if the license includes it.</returns>
        bool HasLicense(ServerFeatureType serverFeatureType);
    }
}
