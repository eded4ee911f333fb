/*
 * Marks a property for license info display. It takes the flag and format as given and resolves
 * the label from the Strings resource by key.
 */
using System;
using TORDABEX.License.IntrusionDashboard.Properties;
using QLicense;

namespace TORDABEX.License.IntrusionDashboard {
    public class ShowInLicenseInfoWithKeyAttribute : ShowInLicenseInfoAttribute {
        public ShowInLicenseInfoWithKeyAttribute(bool showInLicenseInfo, string displayAsKey, ShowInLicenseInfoAttribute.FormatType dataFormatType) {
            base._showInLicenseInfo = showInLicenseInfo;
            base._formatType = dataFormatType;

            String displayAs = Strings.ResourceManager.GetString(displayAsKey);
            // A missing or empty resource value falls back to the key, so "ValidDaysKey" would
            // display as-is.
            if ( String.IsNullOrEmpty(displayAs) ) {
                base._displayAs = displayAsKey;
            }
            else {
                base._displayAs = displayAs;
            }
        }
    }
}
