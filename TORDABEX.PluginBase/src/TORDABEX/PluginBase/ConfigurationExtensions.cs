/*
 * Extension methods read values from the string Properties dictionary of a Milestone Item. The
 * overloads differ in what a null item or missing key gives back: null, a caller default, or a
 * parsed value. When the stored text does not parse, the typed overloads return the default.
 * Callers such as the alarm code use the null from the single-key GetProperty to apply their own
 * default with ??.
 */
using TORDABEX.Common;
using System;
using System.Linq;
using VideoOS.Platform;

namespace TORDABEX.PluginBase
{
    /// <summary>
    /// Extensions to read the properties of Milestone Items
    /// </summary>
    public static class ConfigurationExtensions
    {
        /// <summary>
        /// Get a Generic entity stored as JSON in an Item property (Milestone)
        /// </summary>
        public static TORDABEX.Common.Entities.Generic GetGeneric(this VideoOS.Platform.Item item, string key)
        {
            if (item == null) return null;
            // A missing key or null item gives null; a present value goes to Generic.FromJson as
            // is.
            if (item.Properties.ContainsKey(key.ToString()))
                return TORDABEX.Common.Entities.Generic.FromJson(item.Properties[key]);

            return null;
        }

        /// <summary>
        /// Get a property value from an Item's properties (Milestone)
        /// </summary>
        public static string GetProperty(this VideoOS.Platform.Item item, string key)
        {
            if (item == null) return null;
            if (item.Properties.ContainsKey(key.ToString()))
                return item.Properties[key];

            return null;
        }

        /// <summary>
        /// Returns the stored text unparsed. The int default is used, as its string form, only when
        /// the item or key is missing.
        /// </summary>
        public static string GetProperty(this VideoOS.Platform.Item item, string key, int defaultValue)
        {
            if (item == null) return defaultValue.ToString();
            if (item.Properties.ContainsKey(key))
            {
                return item.Properties[key];
            }

            return defaultValue.ToString();
        }

        public static int GetPropertyOrDefault(this VideoOS.Platform.Item item, string key, int defaultValue)
        {
            if (item == null) return defaultValue;
            if (item.Properties.ContainsKey(key))
            {

                // For example, "12" gives 12, while "12a" or an empty value falls back to
                // defaultValue, just as a missing key does.
                if (int.TryParse(item.Properties[key], out int val))
                {
                    return val;
                }

                return defaultValue;
            }

            return defaultValue;
        }

        public static string GetProperty(this VideoOS.Platform.Item item, string key, string defaultValue)
        {
            if (item == null) return defaultValue;
            if (item.Properties.ContainsKey(key))
                return item.Properties[key];

            return defaultValue;
        }
        public static bool GetProperty(this VideoOS.Platform.Item item, string key, bool defaultValue)
        {
            if (item == null) return defaultValue;
            if (item.Properties.ContainsKey(key))
            {

                // bool.TryParse accepts "true" or "false" in any letter case; text such as "1" or
                // "yes" gives defaultValue.
                if (bool.TryParse(item.Properties[key], out bool val))
                {
                    return val;
                }

                return defaultValue;
            }

            return defaultValue;
        }

        /// <summary>
        /// Returns default(TEnum), the zero value, for a null item, a missing key or text
        /// Enum.TryParse rejects, so those cases look the same as a stored zero value.
        /// Enum.TryParse here is case-sensitive and also accepts numeric text.
        /// </summary>
        public static TEnum GetProperty<TEnum>(this VideoOS.Platform.Item item, string key) where TEnum : struct
        {
            if (item == null) return default;
            if (item.Properties.ContainsKey(key))
            {

                if (Enum.TryParse(item.Properties[key], out TEnum val))
                {
                    return val;
                }

                return default;
            }

            return default;
        }

    }

}
