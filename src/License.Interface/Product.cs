/*
 * Holds the product name that a LicenseFileItem carries.
 */
namespace PELDEBEX.ServerCluster.License
{
    using System;

    [Serializable]
    public class Product
    {
        public string Name { get; set; }
    }
}
