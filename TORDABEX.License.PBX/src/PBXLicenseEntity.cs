/*
 * Defines the license data for one plugin on top of the QLicense base entity. It adds five option
 * properties, each serialized as an XML element, grouped under "License Options" and listed in
 * license info with a label looked up by resource key. The constructor stamps the application
 * name, and the Single-license check passes that same name to LicenseHandler.GenerateUID, so the
 * two must stay in step.
 */
using System.Xml.Serialization;
using QLicense;
using System.ComponentModel;

namespace TORDABEX.License.PBX
{
    public class PBXLicenseEntity : LicenseEntity
    {
        public const string APP_NAME = "MilestonePBXPlugin";

        public PBXLicenseEntity()
        {
            // Setting AppName here keeps it equal to the value DoExtraValidation hands to
            // GenerateUID.
            this.AppName = APP_NAME;
        }

        #region Public Members

        [DisplayName("Activated")]
        [Category("License Options")]
        [XmlElement("Activated")]
        [ShowInLicenseInfoWithKeyAttribute(true, "ActivatedKey", ShowInLicenseInfoAttribute.FormatType.String)]
        public bool Activated { get; set; }

        [DisplayName("Temporary")]
        [Category("License Options")]
        [XmlElement("Temporary")]
        [ShowInLicenseInfoWithKeyAttribute(true, "TemporalKey", ShowInLicenseInfoAttribute.FormatType.String)]
        public bool Temporary { get; set; }

        /// <summary>
        /// The XML element is named ValidDays, not NumValidDays, so stored license files use that
        /// name.
        /// </summary>
        [DisplayName("ValidDays")]
        [Category("License Options")]
        [XmlElement("ValidDays")]
        [ShowInLicenseInfoWithKeyAttribute(true, "ValidDaysKey", ShowInLicenseInfoAttribute.FormatType.String)]
        public int NumValidDays { get; set; }

        [DisplayName("NumSwitchboards")]
        [Category("License Options")]
        [XmlElement("NumSwitchboards")]
        [ShowInLicenseInfoWithKeyAttribute(true, "NumberOfSwitchboardsKey", ShowInLicenseInfoAttribute.FormatType.String)]
        public int NumSwitchboards { get; set; }

        [DisplayName("NumExtensions")]
        [Category("License Options")]
        [XmlElement("NumExtensions")]
        [ShowInLicenseInfoWithKeyAttribute(true, "NumberofExtensionsKey", ShowInLicenseInfoAttribute.FormatType.String)]
        public int NumExtensions { get; set; }

        #endregion

        #region Overrides
        /// <summary>
        /// Extra check beyond the base entity's validation; every branch sets a status, so
        /// UNDEFINED is never returned.
        /// </summary>
        public override LicenseStatus DoExtraValidation(out string validationMsg)
        {
            validationMsg = string.Empty;
            LicenseStatus eStatus = LicenseStatus.UNDEFINED;

            switch (this.Type)
            {
                case LicenseTypes.Single:
                    // A Single license passes only when its stored UID equals the one generated
                    // now for this app name.
                    if (this.UID == LicenseHandler.GenerateUID(this.AppName))
                    {
                        eStatus = LicenseStatus.VALID;
                    }
                    else
                    {
                        validationMsg = "The license is NOT for this copy!";
                        eStatus = LicenseStatus.INVALID;
                    }
                    break;
                // Volume licenses skip the UID match entirely.
                case LicenseTypes.Volume:
                    eStatus = LicenseStatus.VALID;
                    break;

                // Any other license type is rejected with a generic message.
                default:
                    validationMsg = "Invalid license";
                    eStatus = LicenseStatus.INVALID;
                    break;
            }

            return eStatus;
        }
        #endregion
    }
}
