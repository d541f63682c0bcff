/*
 * Holds one stored user's license; it has no Equals override, so it compares by reference.
 */
namespace PELDEBEX.ServerCluster.License
{
    using System;

    [Serializable]
    public class UserLicense
    {
        public ClientLicense ClientLicense { get; set; }
    }
}
