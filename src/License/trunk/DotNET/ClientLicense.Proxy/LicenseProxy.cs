/*
 * Wraps an ILicense and the activation service for callers that need license checks. Most members
 * read ILicense.LicenseFileItem. GetLicenseFileItem and the server-feature HasLicense catch any
 * exception, and ValidateUserLimit catches only remoting failures; each logs the exception and
 * returns null or false. HasFullLicense and the client-feature HasLicense let exceptions reach the
 * caller. HasQuickBookOnlineLicense lets a failed item read reach the caller as well.
 */
namespace PELDEBEX.ServerCluster.License
{
    using Microsoft.Extensions.Logging;
    using System;
    using System.Reflection;
    using PELDEBEX.Utils.Common;

    public class LicenseProxy : ILicenseProxy
    {
        private static readonly ILogger Logger;
        private readonly ILicense _license;
        private readonly IActivationWebService _activationWebService;

        public LicenseProxy(ILicense license, IActivationWebService activationWebService)
        {
            _license = license;
            _activationWebService = activationWebService;
        }

        public bool HasFullLicense(ClientFeatureType clientFeatureType)
        {
            return _license.LicenseFileItem.HasFullLicense(clientFeatureType);
        }

        public bool HasQuickBookOnlineLicense()
        {
            // The serial number comes from the license item. The activation service turns its own
            // failures into false, but a failure while reading the item is not caught here.
            return _activationWebService.HasQuickOnlineLicense(_license.LicenseFileItem.SerialNumber);
        }

        public LicenseFileItem GetLicenseFileItem()
        {
            try
            {
                // ClientLicenseManager treats a null result as an unreadable license and skips its
                // cleanup.
                return _license.LicenseFileItem;
            }
            catch (System.Runtime.Remoting.RemotingException e)
            {
                Logger.LogError(e, "Remoting Exception! Application Pool has to be restarted!");
                return null;
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Remoting Exception! Application Pool has to be restarted!");
                return null;
            }
        }

        public bool ValidateUserLimit(int amount)
        {
            try
            {
                // Only RemotingException is caught here. Other exceptions reach the caller.
                return _license.ValidateUserLimit(amount);
            }
            catch (System.Runtime.Remoting.RemotingException e)
            {
                Logger.LogError(e, "Remoting Exception! Application Pool has to be restarted!");
                return false;
            }
        }

        public bool IsLicenseExpired()
        {
            // When GetLicenseFileItem returns null, reading Expired throws instead of returning a
            // value.
            return GetLicenseFileItem().Expired;
        }

        public bool HasLicense(ClientFeatureType clientFeatureType)
        {
            return (_license.LicenseFileItem.IsEnable(clientFeatureType));
        }

        public bool HasLicense(ServerFeatureType serverFeatureType)
        {
            try
            {
                return (_license.HasLicense(serverFeatureType));
            }
            catch (Exception e)
            {
                Logger.LogError(e, "Remoting Exception! Application Pool has to be restarted!");
                return false;
            }
        }

        static LicenseProxy()
        {
            Logger = AppLogger.CreateLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        }
    }
}
