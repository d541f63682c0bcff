/*
 * Server reply whose date and version decide, when Status is Successful, whether a newer license
 * is fetched.
 */
namespace PELDEBEX.ServerCluster.License
{
    using System;

    [Serializable]
    public class LicenseHeaderInfo
    {
        public DateTime UpdateDate { get; set; }

        public int Version { get; set; }

        public string Message { get; set; }

        public Status Status { get; set; }
    }
}
