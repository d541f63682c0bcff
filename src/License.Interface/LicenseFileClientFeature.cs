namespace PELDEBEX.ServerCluster.License
{
    using System;

    /// <summary>
    /// A client feature that the license file lists, with its number of seats. Compares by value.
    /// </summary>
    [Serializable]
    public class LicenseFileClientFeature
    {
        public ClientFeatureType Type { get; set; }

        public int LicenseCount { get; set; }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return obj is LicenseFileClientFeature other && other.Type == Type && other.LicenseCount == LicenseCount;
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Equal Type and LicenseCount give equal hashes, as Equals requires; for example, a
            // type of value 1 with count 2 gives 397 ^ 2 = 399.
            return ((int)Type * 397) ^ LicenseCount;
        }
    }
}
