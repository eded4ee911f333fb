/*
 * Fills GenericLicenseEntity from small XML documents through LicenseReader.Read and checks what
 * DoExtraValidation returns for each licence type and UID. It also reads the labels of its
 * ShowInLicenseInfo properties while Globals.CallingAssembly points at another plug-in's assembly.
 */
using QLicense;
using TORDABEX.Common;
using TORDABEX.License.Generic;
using TORDABEX.License.IntrusionDashboard;
using Xunit;

namespace TORDABEX.Tests.License
{
    public class GenericLicenseEntityTests
    {
        [Fact]
        public void KeyLicenceIsValidOnlyForThisMachinesUidPermanentAlwaysOtherTypesNever()
        {
            // The UID generated from the entity's APP_NAME on this machine.
            string uid = LicenseHandler.GenerateUID(GenericLicenseEntity.APP_NAME);
            string msg;

            var key = LicenseReader.Read<GenericLicenseEntity>("Key", uid);
            Assert.Equal(LicenseStatus.Valid, key.DoExtraValidation(out msg));
            Assert.Equal("", msg);

            // A UID generated from another application name does not match this copy.
            var other = LicenseReader.Read<GenericLicenseEntity>("Key", LicenseHandler.GenerateUID("IntrusionDashboard"));
            Assert.Equal(LicenseStatus.Invalid, other.DoExtraValidation(out msg));
            Assert.Equal("The license is NOT for this copy!", msg);

            // A Permanent licence is valid even with the UID "any", so its UID is not compared.
            var permanent = LicenseReader.Read<GenericLicenseEntity>("Permanent", "any");
            Assert.Equal(LicenseStatus.Valid, permanent.DoExtraValidation(out msg));

            // Single is not a type this entity accepts, whatever its UID.
            var single = LicenseReader.Read<GenericLicenseEntity>("Single", uid);
            Assert.Equal(LicenseStatus.Invalid, single.DoExtraValidation(out msg));
            Assert.Equal("Invalid license", msg);
        }

        [Fact]
        public void LabelsComeFromTheCallingAssemblysResourcesAndAKeyWithoutOneShowsItself()
        {
            // A plug-in reads its licence with its own assembly calling; here one whose resources have
            // three of the four labels.
            Globals.CallingAssembly = typeof(IntrusionDashboardLicenseEntity).Assembly;
            try
            {
                // The labels follow the order of the properties. The third is its own key, which
                // that assembly's resources do not have.
                Assert.Equal(new[] { "Activated", "Temporary", "NumberOfElementsKey", "Valid days" }, LicenseReader.Labels<GenericLicenseEntity>());
            }
            finally
            {
                // Globals.CallingAssembly is shared static state, so it is reset even when the
                // assertion fails.
                Globals.CallingAssembly = null;
            }
        }
    }
}
