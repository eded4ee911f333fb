/*
 * Lets a license property take its shown label from a resource key: the constructor looks up
 * displayAsKey in the project's string resources and, when the lookup yields null or empty text,
 * uses the key itself as the label.
 */
using QLicense;

namespace TORDABEX.License.PBX
{
    public class ShowInLicenseInfoWithKeyAttribute : ShowInLicenseInfoAttribute
    {
        public ShowInLicenseInfoWithKeyAttribute(bool showInLicenseInfo, string displayAsKey, FormatType dataFormatType)
        {
            this._showInLicenseInfo = showInLicenseInfo;
            this._formatType = dataFormatType;
            string displayAs = TORDABEX.License.PBX.Properties.Strings.ResourceManager.GetString(displayAsKey);
            if (string.IsNullOrEmpty(displayAs))
            {
                this._displayAs = displayAsKey;
            }
            else
            {
                this._displayAs = displayAs;
            }
        }
    }
}
