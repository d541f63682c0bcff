/*
 * Holds what one user's license carries, including the client features granted to that user.
 */
namespace PELDEBEX.ServerCluster.License
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class ClientLicense
    {
        public string SerialNumber { get; set; }

        public string ProductName { get; set; }

        public string Organization { get; set; }

        public string HelpUrl { get; set; }

        public string LogoUrl { get; set; }

        public string IconUrl { get; set; }

        public bool EnterpriseVersion { get; set; }

        /// <summary>
        /// Starts empty, so collection initializers can add features directly.
        /// </summary>
        public List<ClientFeatureType> ClientFeatureTypes { get; set; } = new List<ClientFeatureType>();
    }
}
