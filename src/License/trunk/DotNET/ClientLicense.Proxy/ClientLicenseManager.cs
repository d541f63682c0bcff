/*
 * Reconciles the features granted in a license file with the features assigned to stored user
 * licenses, and pulls newer license files from the activation web service. CalculateStatistics
 * starts each feature's Available count at its licensed count and subtracts one for each user
 * holding it. AssignNewFeatures uses these counts to hand out features that no user holds yet.
 * RemoveInvalidLicenseAndFeature deletes users beyond the user limit and strips features held
 * beyond the licensed quantity. The XML helpers read single nodes from the file by XPath.
 * GetNewLicense and VerifySerialNumber retry the service with alternate activation codes from
 * MachineInfo.
 */
namespace PELDEBEX.ServerCluster.License
{
    using Microsoft.Extensions.Logging;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using PELDEBEX.Utils.Common;

    /// <summary>
    /// This component is to manage all features of licensing. 
    /// </summary>
    public class ClientLicenseManager : IClientLicenseManager
    {
        private static readonly ILogger Logger;
        /// <summary>
        /// These three fields stay null when the parameterless constructor is used. Every instance
        /// method that uses them needs the three-argument constructor.
        /// </summary>
        private readonly IActivationWebService _activationWebService;
        private readonly IUserLicenseService _clientLicenseService;
        private readonly ILicenseProxy _licenseProxy;

        /// <summary>
        /// The parameterless constructor. This is mainly for the wcf service.
        /// </summary>
        public ClientLicenseManager()
        {
        }

        /// <summary>
        /// The fully qualified constructor. This is mainly for unit testing.
        /// </summary>
        /// <param name="licenseProxy">The license proxy.</param>
        /// <param name="clientLicenseService">The client license service.</param>
        /// <param name="activationWebService">The activation web service.</param>
        public ClientLicenseManager(ILicenseProxy licenseProxy, IUserLicenseService clientLicenseService, IActivationWebService activationWebService)
        {
            _licenseProxy = licenseProxy;
            _clientLicenseService = clientLicenseService;
            _activationWebService = activationWebService;
        }

        /// <summary>
        /// Gets the client feature long list. 
        /// </summary>
        /// <returns>The list.</returns>
        public IList<ClientFeatureLong> GetClientFeatureLongList()
        {
            var clientLicenses = _clientLicenseService.LoadAll();
            var licenseFileItem = _licenseProxy.GetLicenseFileItem();
            // Available can be negative when more users hold a feature than the file grants.
            return CalculateStatistics(licenseFileItem, clientLicenses);
        }

        /// <summary>
        /// Assigns the new features.
        /// </summary>
        public void AssignNewFeatures()
        {
            var clientLicenses = _clientLicenseService.LoadAll();
            // With no users there is nothing to assign, so the license file is not even read.
            if (clientLicenses.Count == 0)
            {
                return;
            }

            var licenseFileItem = _licenseProxy.GetLicenseFileItem();
            var clientFeatureLongs = CalculateStatistics(licenseFileItem, clientLicenses);
            var clientFeatures = new List<ClientFeatureLong>();
            foreach (var clientFeatureLong in clientFeatureLongs)
            {
                // Picks only features that no user holds yet, for example Total 5 and Available 5.
                // A feature that is already partly assigned is left alone.
                if (clientFeatureLong.Available == clientFeatureLong.Total)
                {
                    clientFeatures.Add(clientFeatureLong);
                }
            }

            var hasModified = false;
            foreach (var clientFeature in clientFeatures)
            {
                // Gives the feature to the first Available users in stored order, capped by the
                // user count. For example, with Available 3 and 2 users, indexes 0 and 1 receive
                // it and the loop breaks at 2.
                for (var i = 0; i < clientFeature.Available; i++)
                {
                    if (i == clientLicenses.Count)
                    {
                        break;
                    }
                    var clientLicense = clientLicenses[i].ClientLicense;

                    // The serial and branding fields are copied onto each visited user even for
                    // non-user features. That alone does not set hasModified, so these copies are
                    // saved only if some user feature is added too.
                    clientLicense.SerialNumber = licenseFileItem.SerialNumber;
                    clientLicense.ProductName = licenseFileItem.Product.Name;
                    clientLicense.Organization = licenseFileItem.Customer.Name;
                    clientLicense.HelpUrl = licenseFileItem.HelpUrl;
                    clientLicense.LogoUrl = licenseFileItem.LogoUrl;
                    clientLicense.IconUrl = licenseFileItem.IconUrl;
                    clientLicense.EnterpriseVersion = licenseFileItem.EnterpriseVersion;

                    if (IsUserFeature(clientFeature.Type))
                    {
                        clientLicense.ClientFeatureTypes.Add(clientFeature.Type);
                        hasModified = true;
                    }

                    clientLicenses[i].ClientLicense = clientLicense;
                }
            }

            // Once anything was added, every loaded user is saved, not only the ones that changed.
            if (hasModified)
            {
                foreach (var clientLicense in clientLicenses)
                {
                    _clientLicenseService.Update(clientLicense);
                }
            }
        }

        /// <summary>
        /// Gets the serial number by license file.
        /// </summary>
        /// <param name="licenseFile">The license file path.</param>
        /// <returns>The serial number.</returns>
        public string GetSerialNumber(string licenseFile)
        {
            // The XPath is relative to the document element. The result is null when the file is
            // missing, cannot be parsed or lacks the node.
            return GetNodeValue(licenseFile, "./serialnumber/drareroserialnumber");
        }

        /// <summary>
        /// Gets version of the license file.
        /// </summary>
        /// <param name="licenseFile">The license file.</param>
        /// <returns>The license version.</returns>
        public int GetVersion(string licenseFile)
        {
            // A missing, unreadable or non-numeric value gives 0.
            var value = GetNodeValue(licenseFile, "./license");
            if (int.TryParse(value, out var version))
            {
                return version;
            }

            return 0;
        }

        /// <summary>
        /// Gets update date of the license file.
        /// </summary>
        /// <param name="licenseFile">The license file.</param>
        /// <returns>The update date.</returns>
        public DateTime GetUpdateDate(string licenseFile)
        {
            var updateDate = GetNodeValue(licenseFile, "./serialnumber/update/date");
            // DateTime.TryParse uses the current culture, so the stored format must match it. Any
            // failure, including a null value, gives DateTime.MinValue, which makes any server
            // date count as newer in GetNewLicense.
            if (!DateTime.TryParse(updateDate, out var date))
            {
                return DateTime.MinValue;
            }

            return date;
        }

        /// <summary>
        /// Checks whether a new license is available on the activation web service.
        /// </summary>
        /// <param name="licenseFile">The license file.</param>
        /// <param name="ifAddRipLicense">Flags that if it is adding rip license when return true.</param>
        /// <returns>True if a new license is available on the activation web service, False if there isn't any.</returns>
        public bool GetNewLicense(string licenseFile, out bool ifAddRipLicense)
        {
            // Set first because an out parameter must be assigned on every path, including the
            // false returns.
            ifAddRipLicense = false;
            var serialNumber = GetSerialNumber(licenseFile);
            // Without a serial number no service call is made and the method returns false.
            if (!string.IsNullOrEmpty(serialNumber))
            {
                var updateDate = GetUpdateDate(licenseFile);
                // The static LicenseFileItem.LicenseVersion, not the file's own license node, is
                // what the server's version must equal.
                var version = LicenseFileItem.LicenseVersion;
                var activationCode = new MachineInfo().GetActivationCode();

                try
                {
                    var licenseHeaderInfo = _activationWebService.GetLicenseHeaderInfo(serialNumber, activationCode);

                    // Any non-successful status leads to one retry with the older activation code.
                    // Whichever code is current after this step is also sent to GetLicenseInfo.
                    if (licenseHeaderInfo.Status != Status.Successful)
                    {
                        activationCode = new MachineInfo().GetActivationCodeOld();
                        licenseHeaderInfo = _activationWebService.GetLicenseHeaderInfo(serialNumber, activationCode);
                    }

                    // A download needs all three conditions: success, a server date strictly later
                    // than the file's date, and an equal version. Equal dates therefore mean no
                    // download.
                    if (licenseHeaderInfo.Status == Status.Successful &&
                        licenseHeaderInfo.UpdateDate > updateDate &&
                        licenseHeaderInfo.Version == version)
                    {
                        var licenseInfo = _activationWebService.GetLicenseInfo(serialNumber, activationCode);
                        if (licenseInfo.Status == Status.Successful)
                        {
                            // The item is read before the overwrite so its features and RIP flag
                            // can be compared with the new ones.
                            var origVersion = _licenseProxy.GetLicenseFileItem();
                            // The file is rewritten even when the feature lists later turn out
                            // equal. In that case the method still returns false.
                            System.IO.File.WriteAllText(licenseFile, licenseInfo.LicenseString);
                            System.Threading.Thread.Sleep(1000 * 10); // Wait ten seconds for canceling Jess running
                            var newVersion = _licenseProxy.GetLicenseFileItem();
                            // Set only when the old item lacks a RIP server feature and the new
                            // one has it. A null item counts as lacking it.
                            if (!HasRipLicense(origVersion) && HasRipLicense(newVersion))
                            {
                                ifAddRipLicense = true;
                            }

                            // Returns true only when the client or the server feature lists
                            // differ. An update that changes only other fields returns false.
                            if (!origVersion.ClientFeatures.IsListEqual(newVersion.ClientFeatures) ||
                                !origVersion.ServerFeatures.IsListEqual(newVersion.ServerFeatures))
                            {
                                return true;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Any failure is logged and ends in false. If it came after the write, the
                    // file has already been replaced.
                    Logger.LogError(e, "Error occurred when getting the new license.");
                }
            }

            return false;
        }

        /// <summary>
        /// Verifies against the activation web service to see if the serial number is legal.
        /// </summary>
        /// <param name="licenseFile">The license file.</param>
        /// <returns>The result.</returns>
        public bool VerifySerialNumber(string licenseFile)
        {
            var serialNumber = GetSerialNumber(licenseFile);

            var machineInfo = new MachineInfo();
            var activationCode = machineInfo.GetActivationCode();
            // Tries up to three activation codes in this order: current, MAC-address based, then
            // old. The first true result wins. With ActivationWebServiceImpl an unreachable
            // service returns true on the first call, so no retry follows.
            var result = _activationWebService.VerifySerialNumber(serialNumber, activationCode);
            if (!result)
            {
                activationCode = machineInfo.GetActivationCodeByMacAddress();
                result = _activationWebService.VerifySerialNumber(serialNumber, activationCode);

                if (!result)
                {
                    activationCode = machineInfo.GetActivationCodeOld();
                    result = _activationWebService.VerifySerialNumber(serialNumber, activationCode);
                }
            }

            return result;
        }

        /// <summary>
        /// Only the listed types are ones AssignNewFeatures gives to users. Any other type falls to
        /// default and is never assigned.
        /// </summary>
        private bool IsUserFeature(ClientFeatureType feature)
        {
            switch (feature)
            {
                case ClientFeatureType.Administration:
                case ClientFeatureType.RunProject:
                case ClientFeatureType.RunProjectBatch:
                case ClientFeatureType.RunProjectData:
                case ClientFeatureType.ExportInformation:
                case ClientFeatureType.RunQueryUpdate:
                case ClientFeatureType.RunQueryUpload:
                case ClientFeatureType.RunQueryEdit:
                case ClientFeatureType.RunAutoFiling:
                case ClientFeatureType.RunUpload:
                case ClientFeatureType.CreateView:
                case ClientFeatureType.RunAutoSplit:
                case ClientFeatureType.ImportApMailFees:
                case ClientFeatureType.DatabaseBackup:
                case ClientFeatureType.MergeExport:
                case ClientFeatureType.EditCaptureImageViewer:
                case ClientFeatureType.ImportVeroidMailFees:
                case ClientFeatureType.CapitalCostRecovery:
                case ClientFeatureType.ManageProject:
                case ClientFeatureType.AddFieldCondition:
                case ClientFeatureType.TaxForm:
                case ClientFeatureType.RunReport:
                case ClientFeatureType.ExportReport:
                    return true;
                default:
                    return false;
            }
        }

        // Calculate feature used number
        private static IList<ClientFeatureLong> CalculateStatistics(LicenseFileItem licenseFileItem, IEnumerable<UserLicense> clientLicenses)
        {
            // Dictionary.Add throws ArgumentException if the license file lists the same feature
            // type twice.
            var mapFeatures = new Dictionary<ClientFeatureType, ClientFeatureLong>();
            foreach (var licenseFileClientFeature in licenseFileItem.ClientFeatures)
            {
                var licenseFeatureType = licenseFileClientFeature.Type;
                var featureInfo = new ClientFeatureLong
                {
                    Type = licenseFeatureType,
                    Total = licenseFileClientFeature.LicenseCount,
                    Available = licenseFileClientFeature.LicenseCount
                };
                mapFeatures.Add(licenseFeatureType, featureInfo);
            }

            foreach (var userLicense in clientLicenses)
            {
                foreach (var featureType in userLicense.ClientLicense.ClientFeatureTypes)
                {
                    // Features a user holds that the license file does not grant are skipped here.
                    if (mapFeatures.TryGetValue(featureType, out var featureInfo))
                    {
                        // There is no floor. With LicenseCount 2 and three holders, Available ends
                        // at -1.
                        featureInfo.Available--;
                    }
                }
            }

            return new List<ClientFeatureLong>(mapFeatures.Values);
        }

        /// <summary>
        /// Removes the invalid user and feature of the license file. 
        /// A user license is valid for one user and one feature. 1 user and N features.
        /// </summary>
        public void RemoveInvalidLicenseAndFeature()
        {
            Logger.LogDebug("Check license.");

            var userLicenses = _clientLicenseService.LoadAll();
            Logger.LogDebug("Loaded users from license file.");

            var licenseFileItem = _licenseProxy.GetLicenseFileItem();
            Logger.LogDebug("Loaded license file items.");
            // A null item from the proxy means the license could not be read, so nothing is
            // removed.
            if (licenseFileItem == null)
            {
                return;
            }

            // remove redundant users
            if (userLicenses.Count > licenseFileItem.UserUpperLimit)
            {
                DeleteRedundantUsers(userLicenses, licenseFileItem);
            }

            // remove redundant features
            var featureQuantity = new Dictionary<ClientFeatureType, int>();
            foreach (var clientFeature in licenseFileItem.ClientFeatures)
            {
                // Assigning through the indexer lets a repeated feature type overwrite the earlier
                // count instead of throwing.
                featureQuantity[clientFeature.Type] = clientFeature.LicenseCount; // Set feature in dictionary.
            }

            var featureCount = new Dictionary<ClientFeatureType, int>();
            // Only users kept by the limit are checked. The deleted users are still in the list,
            // so the bound uses Math.Min.
            for (var i = 0; i < Math.Min(userLicenses.Count, licenseFileItem.UserUpperLimit); ++i)
            {
                var userLicense = userLicenses[i];
                var hasModified = false;
                foreach (var featureType in userLicense.ClientLicense.ClientFeatureTypes)
                {
                    // Holders are counted in user order, so earlier users keep a feature and later
                    // ones lose it once the quantity is exceeded. For example, with quantity 2 the
                    // third holder loses it.
                    if (featureCount.ContainsKey(featureType))
                    {
                        featureCount[featureType] = featureCount[featureType] + 1;
                    }
                    else
                    {
                        featureCount[featureType] = 1;
                    }

                    // A feature missing from the license file is removed from every user who holds
                    // it.
                    if (!featureQuantity.ContainsKey(featureType) ||
                        featureCount[featureType] > featureQuantity[featureType])
                    {
                        hasModified = true;
                        var clientLicense = userLicense.ClientLicense;
                        // A new filtered list is assigned instead of removing items from the list
                        // being enumerated. The foreach keeps walking the original list, and each
                        // filter starts from the current list, so earlier removals for this user
                        // are kept.
                        clientLicense.ClientFeatureTypes = userLicense.ClientLicense.ClientFeatureTypes
                            .Where(featureTypeItem => featureTypeItem != featureType).ToList();
                        userLicense.ClientLicense = clientLicense;
                    }
                }

                // Only users that lost a feature are saved.
                if (hasModified)
                {
                    _clientLicenseService.Update(userLicense);
                }
            }
        }

        private void DeleteRedundantUsers(IList<UserLicense> userLicenses, LicenseFileItem licenseFileItem)
        {
            // Deletes from index UserUpperLimit to the end. The caller's list is not shrunk.
            for (int i = licenseFileItem.UserUpperLimit; i < userLicenses.Count; i++)
            {
                _clientLicenseService.Delete(userLicenses[i]);
            }
        }

        /// <summary>
        /// Determines whether the license includes a rip license.
        /// </summary>
        /// <param name="licenseFileItem">The license file item.</param>
        /// <returns>Whether the license includes a rip license.</returns>
        private static bool HasRipLicense(LicenseFileItem licenseFileItem)
        {
            // A null item gives false. When the item is not null, its ServerFeatures must not be
            // null.
            return licenseFileItem?.ServerFeatures.Any(serverFeature => serverFeature.ServerFeatureType == ServerFeatureType.RIPLicense) ?? false;
        }

        /// <summary>
        /// Loads and parses the whole file on every call. InnerText joins all text under the node.
        /// Parse errors are logged and give null, the same as a missing file or node.
        /// </summary>
        private static string GetNodeValue(string licenseFile, string xpath)
        {
            if (System.IO.File.Exists(licenseFile))
            {
                var licenseFileXmlDocument = new System.Xml.XmlDocument();
                try
                {
                    licenseFileXmlDocument.Load(licenseFile);
                    var documentElement = licenseFileXmlDocument.DocumentElement;
                    if (documentElement != null)
                    {
                        var xmlNode = documentElement.SelectSingleNode(xpath);
                        if (xmlNode != null)
                        {
                            return xmlNode.InnerText;
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.LogError(e, "There is a problem occur when load license file to Xml document.");
                }
            }

            return null;
        }

        static ClientLicenseManager()
        {
            Logger = AppLogger.CreateLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        }
    }
}
