/*
 * Holds the license data for the IntrusionDashboard app and decides whether a loaded license
 * applies here. The constructor stamps the fixed app name. The flag and day-count options are
 * written as XML elements and labelled through resource keys. DoExtraValidation then accepts or
 * rejects the license by its Type.
 */
using System;
using QLicense;
using System.Xml.Serialization;
using System.ComponentModel;

namespace TORDABEX.License.IntrusionDashboard {
    public class IntrusionDashboardLicenseEntity : LicenseEntity {
        public const string APP_NAME = "IntrusionDashboard";

        /// <summary>
        /// Setting AppName here matters because the Single-license check compares UID against a UID
        /// generated from AppName.
        /// </summary>
        public IntrusionDashboardLicenseEntity() {
            this.AppName = APP_NAME;
        }              

        /// <summary>
        /// Each option's display label comes from the Strings resource by key, or is the key itself
        /// when that resource value is missing or empty.
        /// </summary>
        [DisplayName("Activada")]
        [Category("License Options")]
        [XmlElement("Activada")]
        [ShowInLicenseInfoWithKey(true, "ActivatedKey", ShowInLicenseInfoAttribute.FormatType.String)]
        public Boolean Activada { get; set; }

        [DisplayName("Temporal")]
        [Category("License Options")]
        [XmlElement("Temporal")]
        [ShowInLicenseInfoWithKey(true, "TemporalKey", ShowInLicenseInfoAttribute.FormatType.String)]
        public Boolean Temporal { get; set; }

        [DisplayName("SPC Dashboard")]
        [Category("License Options")]
        [XmlElement("SPCDashboard")]
        [ShowInLicenseInfoWithKey(true, "SPCDashboardKey", ShowInLicenseInfoAttribute.FormatType.String)]
        public Boolean SPCDashboard { get; set; }

        [DisplayName("Grandstream Dashboard")]
        [Category("License Options")]
        [XmlElement("GrandstreamDashboard")]
        [ShowInLicenseInfoWithKey(true, "GrandstreamDashboardKey", ShowInLicenseInfoAttribute.FormatType.String)]
        public Boolean GrandstreamDashboard { get; set; }

        [DisplayName("Galaxy Dashboard")]
        [Category("License Options")]
        [XmlElement("GalaxyDashboard")]
        [ShowInLicenseInfoWithKey(true, "GalaxyDashboardKey", ShowInLicenseInfoAttribute.FormatType.String)]
        public Boolean GalaxyDashboard { get; set; }

        /// <summary>
        /// The XML element and display name are DiasActiva while the property is NumDiasActivo.
        /// Changing XmlElement would stop existing DiasActiva XML from filling this property.
        /// </summary>
        [DisplayName("DiasActiva")]
        [Category("License Options")]
        [XmlElement("DiasActiva")]
        [ShowInLicenseInfoWithKey(true, "ValidDaysKey", ShowInLicenseInfoAttribute.FormatType.String)]
        public Int32 NumDiasActivo { get; set; }

        /// <summary>
        /// Only Type and UID are checked here. The feature flags and NumDiasActivo play no part in
        /// the result.
        /// </summary>
        public override LicenseStatus DoExtraValidation(out String validationMsg) {
            validationMsg = String.Empty;
            // Every switch branch overwrites ret, so UNDEFINED is never returned.
            LicenseStatus ret = LicenseStatus.UNDEFINED;

            switch ( this.Type ) {
                case LicenseTypes.Single:
                    // A Single license is valid only when its stored UID equals what
                    // LicenseHandler.GenerateUID returns now for AppName.
                    if ( this.UID == LicenseHandler.GenerateUID(this.AppName) ) {
                        ret = LicenseStatus.VALID;
                    }
                    else {
                        validationMsg = "The license is NOT for this copy!";
                        ret = LicenseStatus.INVALID;
                    }
                    break;
                case LicenseTypes.Volume:
                    // A Volume license is accepted with no UID comparison.
                    ret = LicenseStatus.VALID;
                    break;
                // Any other license type is rejected with a message.
                default:
                    validationMsg = "Invalid license";
                    ret = LicenseStatus.INVALID;
                    break;
            }
            return ret;
        }
    }
}
