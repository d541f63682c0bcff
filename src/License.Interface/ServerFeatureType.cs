/*
 * Server features a license can include; only RIPLicense is defined.
 */
namespace PELDEBEX.ServerCluster.License
{
    public enum ServerFeatureType
    {
        RIPLicense
    }
}
