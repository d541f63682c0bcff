namespace PELDEBEX.ServerCluster.License
{
    /// <summary>
    /// Gives access to the license that the local license service serves.
    /// </summary>
    public interface ILicenseProxy
    {
        /// <summary>
        /// Gets the content of the license file.
        /// </summary>
        /// <returns>The license file item, or null when the license service can't be reached.</returns>
        LicenseFileItem GetLicenseFileItem();
    }
}
