// Stand-in for QLicense's LicenseEntity, LicenseStatus and LicenseTypes (the licence library is not
// served): only the members the licence entities call. It makes no key, reads no licence file and
// verifies no signature; an entity is valid only by its own DoExtraValidation.
using System.Xml.Serialization;

namespace QLicense
{
    /// <summary>
    /// Result of a licence check. Two versions of the library named the values differently; both
    /// sets of names are served and mean the same.
    /// </summary>
    public enum LicenseStatus
    {
        UNDEFINED = 0,
        VALID = 1,
        INVALID = 2,
        Valid = VALID,
        Invalid = INVALID
    }

    /// <summary>
    /// Licence types: Single and Key licences are bound to one machine by their UID; Volume and
    /// Permanent licences are not.
    /// </summary>
    public enum LicenseTypes
    {
        Single = 1,
        Volume = 2,
        Key = 3,
        Permanent = 4
    }

    /// <summary>
    /// Base of a product's licence record; a licence reader fills it from the licence XML and asks
    /// the product for its extra validation.
    /// </summary>
    public abstract class LicenseEntity
    {
        /// <summary>Name of the licensed application; set by the product's entity.</summary>
        [XmlIgnore]
        public string AppName { get; protected set; }

        /// <summary>Machine-bound id the licence was issued for (see LicenseHandler.GenerateUID).</summary>
        public string UID { get; set; }

        public LicenseTypes Type { get; set; }

        /// <summary>The product's own check of the licence; the message tells why it failed.</summary>
        public abstract LicenseStatus DoExtraValidation(out string validationMsg);
    }
}
