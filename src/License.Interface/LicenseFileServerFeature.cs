namespace PELDEBEX.ServerCluster.License
{
    using System;

    /// <summary>
    /// A server feature that the license file lists. Compares by value.
    /// </summary>
    [Serializable]
    public class LicenseFileServerFeature
    {
        public ServerFeatureType ServerFeatureType { get; set; }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return obj is LicenseFileServerFeature other && other.ServerFeatureType == ServerFeatureType;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // The enum value serves as the hash, which agrees with Equals, since Equals compares
            // only ServerFeatureType.
            return (int)ServerFeatureType;
        }
    }
}
