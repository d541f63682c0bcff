/*
 * Checks how LicenseFileItem counts seats against UserUpperLimit, and that feature lists compare
 * item by item, by value and in order.
 */
namespace PELDEBEX.ServerCluster.License.Tests
{
    using System.Collections.Generic;
    using PELDEBEX.Utils.Common;
    using Xunit;

    public class LicenseFileItemTests
    {
        [Fact]
        public void FeatureRulesCountTheSeats()
        {
            // With a limit of 2, RunProject has 2 seats, and 2 >= 2 makes it full. RunReport has 1
            // seat, so it is enabled but not full. TaxForm is listed with 0 seats, but IsEnable
            // needs more than 0. CreateView isn't listed at all.
            var licenseFileItem = new LicenseFileItem { UserUpperLimit = 2 };
            licenseFileItem.ClientFeatures.Add(new LicenseFileClientFeature { Type = ClientFeatureType.RunProject, LicenseCount = 2 });
            licenseFileItem.ClientFeatures.Add(new LicenseFileClientFeature { Type = ClientFeatureType.RunReport, LicenseCount = 1 });
            licenseFileItem.ClientFeatures.Add(new LicenseFileClientFeature { Type = ClientFeatureType.TaxForm, LicenseCount = 0 });

            Assert.True(licenseFileItem.IsEnable(ClientFeatureType.RunReport));
            Assert.False(licenseFileItem.IsEnable(ClientFeatureType.TaxForm));
            Assert.False(licenseFileItem.IsEnable(ClientFeatureType.CreateView));
            Assert.True(licenseFileItem.HasFullLicense(ClientFeatureType.RunProject));
            Assert.False(licenseFileItem.HasFullLicense(ClientFeatureType.RunReport));
        }

        [Fact]
        public void LicensesListingTheSameFeaturesCompareEqual()
        {
            var features = new List<LicenseFileClientFeature> { new LicenseFileClientFeature { Type = ClientFeatureType.RunProject, LicenseCount = 2 } };
            var sameFeatures = new List<LicenseFileClientFeature> { new LicenseFileClientFeature { Type = ClientFeatureType.RunProject, LicenseCount = 2 } };

            Assert.True(features.IsListEqual(sameFeatures));
            // LicenseFileClientFeature compares Type and LicenseCount, so separate instances match
            // until the count changes from 2 to 3.
            sameFeatures[0].LicenseCount = 3;
            Assert.False(features.IsListEqual(sameFeatures));
        }
    }
}
