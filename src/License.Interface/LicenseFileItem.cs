namespace PELDEBEX.ServerCluster.License
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// The content of the license file, as the local license service reads it.
    /// </summary>
    [Serializable]
    public class LicenseFileItem
    {
        /// <summary>
        /// The version of the license file that this client reads.
        /// </summary>
        public const int LicenseVersion = 1;

        public string SerialNumber { get; set; }

        public Product Product { get; set; }

        public Customer Customer { get; set; }

        public string HelpUrl { get; set; }

        public string LogoUrl { get; set; }

        public string IconUrl { get; set; }

        public bool EnterpriseVersion { get; set; }

        public int UserUpperLimit { get; set; }

        public bool Expired { get; set; }

        public List<LicenseFileClientFeature> ClientFeatures { get; set; } = new List<LicenseFileClientFeature>();

        public List<LicenseFileServerFeature> ServerFeatures { get; set; } = new List<LicenseFileServerFeature>();

        /// <summary>
        /// Determines whether the license lists the feature with at least one seat.
        /// </summary>
        /// <param name="clientFeatureType">The client feature.</param>
        /// <returns>True if the feature is enabled.</returns>
        public bool IsEnable(ClientFeatureType clientFeatureType)
        {
            // A feature listed with LicenseCount 0, or not listed at all, is disabled; if a type
            // is listed twice, one entry with a seat is enough.
            return ClientFeatures.Any(feature => feature.Type == clientFeatureType && feature.LicenseCount > 0);
        }

        /// <summary>
        /// Determines whether the license lists the feature with a seat for every user.
        /// </summary>
        /// <param name="clientFeatureType">The client feature.</param>
        /// <returns>True if every user can have the feature.</returns>
        public bool HasFullLicense(ClientFeatureType clientFeatureType)
        {
            // Compares against UserUpperLimit: with limit 2, a count of 2 is full and a count of 1
            // is not; with limit 0, any listed entry counts as full, even one with 0 seats.
            return ClientFeatures.Any(feature => feature.Type == clientFeatureType && feature.LicenseCount >= UserUpperLimit);
        }
    }
}
