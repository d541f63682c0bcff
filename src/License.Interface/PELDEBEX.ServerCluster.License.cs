/*
 * Defines the activation service contract for license lookups and serial number checks, plus a
 * three-value Status result code.
 */
namespace PELDEBEX.ServerCluster.License
{
    public interface IActivationWebService
    {
        LicenseHeaderInfo GetLicenseHeaderInfo(string serialNumber, int activationCode);
        
        LicenseInfo GetLicenseInfo(string serialNumber, int activationCode);
        
        bool VerifySerialNumber(string serialNumber, int activationCode);
        
        /// <summary>
        /// The only member keyed by serial number alone, with no activation code.
        /// </summary>
        bool HasQuickOnlineLicense(string serialNumber);
    }

    public enum Status
    {
        Successful = 0,

        Exception = 1,

        Failed = 2
    }
}
