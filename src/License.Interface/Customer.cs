/*
 * Holds the customer name that a LicenseFileItem carries.
 */
namespace PELDEBEX.ServerCluster.License
{
    using System;

    [Serializable]
    public class Customer
    {
        public string Name { get; set; }
    }
}
