/*
 * Fills IntrusionDashboardLicenseEntity from XML through LicenseReader.Read and checks
 * DoExtraValidation for each licence type and UID. It also checks the labels its ShowInLicenseInfo
 * properties show, taken from the strings resource.
 */
using QLicense;
using TORDABEX.License.IntrusionDashboard;
using Xunit;

namespace TORDABEX.Tests.License
{
    public class IntrusionDashboardLicenseEntityTests
    {
        [Fact]
        public void SingleLicenceIsValidOnlyForThisMachinesUidVolumeAlwaysOtherTypesNever()
        {
            // The UID generated from this entity's APP_NAME on this machine.
            string uid = LicenseHandler.GenerateUID(IntrusionDashboardLicenseEntity.APP_NAME);
            string msg;

            var single = LicenseReader.Read<IntrusionDashboardLicenseEntity>("Single", uid);
            Assert.Equal(LicenseStatus.VALID, single.DoExtraValidation(out msg));
            Assert.Equal("", msg);

            // A UID made for another application on this machine is not this copy's.
            var other = LicenseReader.Read<IntrusionDashboardLicenseEntity>("Single", LicenseHandler.GenerateUID("MilestonePBXPlugin"));
            Assert.Equal(LicenseStatus.INVALID, other.DoExtraValidation(out msg));
            Assert.Equal("The license is NOT for this copy!", msg);

            // A Volume licence is valid even with the UID "any".
            var volume = LicenseReader.Read<IntrusionDashboardLicenseEntity>("Volume", "any");
            Assert.Equal(LicenseStatus.VALID, volume.DoExtraValidation(out msg));

            // Key is not a type this entity accepts, even with this copy's UID.
            var key = LicenseReader.Read<IntrusionDashboardLicenseEntity>("Key", uid);
            Assert.Equal(LicenseStatus.INVALID, key.DoExtraValidation(out msg));
            Assert.Equal("Invalid license", msg);
        }

        [Fact]
        public void LabelsComeFromTheStringsResourceAndAnUnknownKeyShowsItself()
        {
            // Six labels in property order, each found in the strings resource.
            Assert.Equal(new[] { "Activated", "Temporary", "SPC Dashboard", "Grandstream Dashboard", "Galaxy Dashboard", "Valid days" },
                LicenseReader.Labels<IntrusionDashboardLicenseEntity>());
            // A key the resource does not have is shown as the key text itself.
            Assert.Equal("NoSuchKey", new ShowInLicenseInfoWithKeyAttribute(true, "NoSuchKey", ShowInLicenseInfoAttribute.FormatType.String).DisplayAs);
        }
    }
}
