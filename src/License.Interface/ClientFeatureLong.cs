/*
 * Holds one client feature's total and available counts, as GetClientFeatureLongList returns them.
 */
namespace PELDEBEX.ServerCluster.License
{
    using System;

    [Serializable]
    public class ClientFeatureLong
    {
        public ClientFeatureType Type { get; set; }

        public int Total { get; set; }

        public int Available { get; set; }
    }
}
