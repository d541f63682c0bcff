/*
 * Checks that ClientLicenseManager reads the serial number, version and update date from a small
 * XML license file. It also checks that the reads give null, 0 and DateTime.MinValue when a value
 * can't be read.
 */
namespace PELDEBEX.ServerCluster.License.Tests
{
    using System;
    using System.IO;
    using Xunit;

    public class LicenseFileTests
    {
        /// <summary>
        /// Built without a proxy or a store; the file readers tested here take only a path.
        /// </summary>
        private readonly ClientLicenseManager _manager = new ClientLicenseManager();

        [Fact]
        public void ReadsSerialNumberVersionAndUpdateDate()
        {
            var licenseFile = WriteLicenseFile("3");

            Assert.Equal("TEST-1234", _manager.GetSerialNumber(licenseFile));
            Assert.Equal(3, _manager.GetVersion(licenseFile));
            Assert.Equal(new DateTime(2026, 3, 15), _manager.GetUpdateDate(licenseFile));
        }

        [Fact]
        public void MissingFileGivesEmptyValues()
        {
            // A new GUID name in the temp folder, so no file exists at this path.
            var licenseFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");

            Assert.Null(_manager.GetSerialNumber(licenseFile));
            Assert.Equal(0, _manager.GetVersion(licenseFile));
            Assert.Equal(DateTime.MinValue, _manager.GetUpdateDate(licenseFile));
        }

        [Fact]
        public void VersionThatIsNotANumberGivesZero()
        {
            // A version that isn't a number reads as 0, the same as a missing file.
            Assert.Equal(0, _manager.GetVersion(WriteLicenseFile("two")));
        }

        internal static string WriteLicenseFile(string version)
        {
            // GetTempFileName creates an empty file with a unique name, and WriteAllText then
            // replaces its content. Only the version varies; the serial number is always
            // TEST-1234.
            var licenseFile = Path.GetTempFileName();
            File.WriteAllText(licenseFile,
                "<licensefile><license>" + version + "</license><serialnumber><drareroserialnumber>TEST-1234</drareroserialnumber>" +
                "<update><date>2026-03-15</date></update></serialnumber></licensefile>");
            return licenseFile;
        }
    }
}
