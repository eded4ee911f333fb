/*
 * Fills PBXLicenseEntity from XML through LicenseReader.Read and checks DoExtraValidation for each
 * licence type and UID. It also checks the labels its ShowInLicenseInfo properties take from the
 * strings resource.
 */
using QLicense;
using TORDABEX.License.PBX;
using Xunit;

namespace TORDABEX.Tests.License
{
    public class PBXLicenseEntityTests
    {
        [Fact]
        public void SingleLicenceIsValidOnlyForThisMachinesUidVolumeAlwaysOtherTypesNever()
        {
            // The UID generated from this entity's APP_NAME on this machine.
            string uid = LicenseHandler.GenerateUID(PBXLicenseEntity.APP_NAME);
            string msg;

            var single = LicenseReader.Read<PBXLicenseEntity>("Single", uid);
            Assert.Equal(LicenseStatus.VALID, single.DoExtraValidation(out msg));
            Assert.Equal("", msg);

            // A UID made for another application on this machine is not this copy's.
            var other = LicenseReader.Read<PBXLicenseEntity>("Single", LicenseHandler.GenerateUID("IntrusionDashboard"));
            Assert.Equal(LicenseStatus.INVALID, other.DoExtraValidation(out msg));
            Assert.Equal("The license is NOT for this copy!", msg);

            // A Volume licence is valid even with the UID "any".
            var volume = LicenseReader.Read<PBXLicenseEntity>("Volume", "any");
            Assert.Equal(LicenseStatus.VALID, volume.DoExtraValidation(out msg));

            // Key is refused, even with this copy's UID.
            var key = LicenseReader.Read<PBXLicenseEntity>("Key", uid);
            Assert.Equal(LicenseStatus.INVALID, key.DoExtraValidation(out msg));
            Assert.Equal("Invalid license", msg);
        }

        [Fact]
        public void LabelsComeFromTheStringsResourceAndAnUnknownKeyShowsItself()
        {
            // Five labels in property order, all found in the resource.
            Assert.Equal(new[] { "Activated", "Temporary", "Valid days", "Number of switchboards", "Number of extensions" },
                LicenseReader.Labels<PBXLicenseEntity>());
            Assert.Equal("NoSuchKey", new ShowInLicenseInfoWithKeyAttribute(true, "NoSuchKey", ShowInLicenseInfoAttribute.FormatType.String).DisplayAs);
        }
    }
}
