// Stand-in for QLicense's ShowInLicenseInfoAttribute (the licence library is not served): marks a
// licence property to be shown in the licence information under a label.
using System;

namespace QLicense
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ShowInLicenseInfoAttribute : Attribute
    {
        public enum FormatType
        {
            String
        }

        protected bool _showInLicenseInfo;
        protected string _displayAs;
        protected FormatType _formatType;

        public bool ShowInLicenseInfo => _showInLicenseInfo;

        public string DisplayAs => _displayAs;

        public FormatType DataFormatType => _formatType;
    }
}
