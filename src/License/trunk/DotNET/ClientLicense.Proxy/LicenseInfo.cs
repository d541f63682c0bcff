/*
 * Server reply whose LicenseString replaces the license file text when Status is Successful.
 */
namespace PELDEBEX.ServerCluster.License
{
    using System;

    [Serializable]
    public class LicenseInfo
    {
        public string LicenseString { get; set; }

        public string Message { get; set; }

        public Status Status { get; set; }
    }
}
