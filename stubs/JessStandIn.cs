// Stand-in for Jess, the local license service that serves ILicense over remoting. The real one can't be had
// here. This one always refuses: its license is expired and lists no client features, no server features and
// no user seats; it only carries the serial number of the license file it is given.
namespace PELDEBEX.ServerCluster.License.Stubs
{
    /// <summary>
    /// A refusing license of the local license service.
    /// </summary>
    public class JessStandIn : ILicense
    {
        private readonly string _serialNumber;

        /// <summary>
        /// Initializes a new instance of the <see cref="JessStandIn"/> class.
        /// </summary>
        /// <param name="licenseFile">The license file whose serial number the license carries.</param>
        public JessStandIn(string licenseFile)
        {
            _serialNumber = new ClientLicenseManager().GetSerialNumber(licenseFile);
        }

        /// <summary>
        /// Gets a new copy of the license each time, as remoting hands one out.
        /// </summary>
        public LicenseFileItem LicenseFileItem
        {
            get { return new LicenseFileItem { SerialNumber = _serialNumber, Expired = true }; }
        }

        /// <inheritdoc />
        public bool ValidateUserLimit(int amount)
        {
            return false;
        }

        /// <inheritdoc />
        public bool HasLicense(ServerFeatureType serverFeatureType)
        {
            return false;
        }
    }
}
