namespace PELDEBEX.ServerCluster.License
{
    /// <summary>
    /// Manages the features of the users' licenses.
    /// </summary>
    public interface IClientLicenseManager
    {
        /// <summary>
        /// Verifies against the activation web service to see if the serial number is legal.
        /// </summary>
        /// <param name="licenseFile">The license file.</param>
        /// <returns>The result.</returns>
        bool VerifySerialNumber(string licenseFile);

        /// <summary>
        /// Assigns the new features.
        /// </summary>
        void AssignNewFeatures();

        /// <summary>
        /// Removes the invalid user and feature of the license file.
        /// </summary>
        void RemoveInvalidLicenseAndFeature();
    }
}
