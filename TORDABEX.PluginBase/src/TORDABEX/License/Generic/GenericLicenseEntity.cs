/*
 * Defines the Generic license type: four option properties serialized as XML elements, plus an
 * extra check that decides validity from the license type. Each option carries a
 * ShowInLicenseInfoWithKey attribute, which translates a key into the label shown in license info.
 * For Key licenses, validation compares the stored UID with the one LicenseHandler generates for
 * AppName. That name is set to APP_NAME by the constructor.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Xml.Serialization;
using QLicense;
using QLicense.Windows.Controls;
using TORDABEX.Common;

namespace TORDABEX.License.Generic
{
    public class GenericLicenseEntity : LicenseEntity
    {
        /// <summary>
        /// The constructor copies this into AppName, which is the value DoExtraValidation passes to
        /// LicenseHandler.GenerateUID for Key licenses.
        /// </summary>
        public const string APP_NAME = "Generic";

        public string name;

        public GenericLicenseEntity() : base()
        {
            // Every new instance starts with the Generic app name, so the UID comparison for Key
            // licenses is made against this name.
            AppName = APP_NAME;
        }

        /// <summary>
        /// Gets or sets if the license allow all changes or no changes are allowed.
        /// </summary>
        [DisplayName("Activada"), Category("License Options"), XmlElement("Activada"), ShowInLicenseInfoWithKey(true, "ActivatedKey", ShowInLicenseInfoAttribute.FormatType.String)]
        public bool Activada { get; set; }

        /// <summary>
        /// Gets or sets the value indicating whether the license is a temporary license or not.
        /// </summary>
        [DisplayName("Temporal"), Category("License Options"), XmlElement("Temporal"), ShowInLicenseInfoWithKey(true, "TemporalKey", ShowInLicenseInfoAttribute.FormatType.String)]
        public bool Temporal { get; set; }

        /// <summary>
        /// Gets or sets the maximum allowed number of devices.
        /// </summary>
        [DisplayName("NumDispositivos"), Category("License Options"), XmlElement("NumDispositivos"), ShowInLicenseInfoWithKey(true, "NumberOfElementsKey", ShowInLicenseInfoAttribute.FormatType.String)]
        public int NumDevices { get; set; }

        /// <summary>
        /// Gets or sets the number of days the license is valid.
        /// </summary>
        [DisplayName("DiasActiva"), Category("License Options"), XmlElement("DiasActiva"), ShowInLicenseInfoWithKey(true, "ValidDaysKey", ShowInLicenseInfoAttribute.FormatType.String)]
        public int NumDiasActivo { get; set; }

        //------------------------------------------------------
        // LicenseEntity extra validation method implementation
        //------------------------------------------------------
        public override LicenseStatus DoExtraValidation(out string validationMsg)
        {
            // The message stays empty whenever the result is Valid, and is filled only on the
            // Invalid paths.
            validationMsg = string.Empty;
            var ret = LicenseStatus.Valid;

            switch (Type)
            {
                case LicenseTypes.Key:
                    // A Key license is bound to one copy: its stored UID must equal what
                    // GenerateUID returns for AppName on this machine, otherwise it is Invalid
                    // with a message.
                    if (UID != LicenseHandler.GenerateUID(AppName))
                    {
                        validationMsg = "The license is NOT for this copy!";
                        ret = LicenseStatus.Invalid;
                    }
                    else
                    { 
                        ret = LicenseStatus.Valid;
                    }
                               
                    break;
                // Permanent licenses pass with no further check.
                case LicenseTypes.Permanent:
                    ret = LicenseStatus.Valid;
                    break;
                // Any other license type is rejected.
                default:
                    validationMsg = "Invalid license";
                    ret = LicenseStatus.Invalid;
                    break;
            }

            return ret;
        }
    }

    /// <summary>
    /// License-info attribute that takes a translation key instead of a fixed label and resolves it
    /// once, when the attribute is constructed.
    /// </summary>
    public class ShowInLicenseInfoWithKeyAttribute : ShowInLicenseInfoAttribute
    {
        public ShowInLicenseInfoWithKeyAttribute(bool showInLicenseInfo, string displayAsKey, FormatType dataFormatType) : base()
        {
            _showInLicenseInfo = showInLicenseInfo;
            _formatType = dataFormatType;

            string res = Globals.Traduce(displayAsKey, "");
            // Falls back to the key itself. For example, if no translation exists for
            // "ValidDaysKey", the label shown is "ValidDaysKey"; otherwise it is the translated
            // text.
            if(String.IsNullOrEmpty(res))
            {
                _displayAs = displayAsKey;
            }
            else
            {
                _displayAs = res;
            }
        }
    }
}
