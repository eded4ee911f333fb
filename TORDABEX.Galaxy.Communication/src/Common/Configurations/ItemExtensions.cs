using TORDABEX.PluginBase;
using VideoOS.Platform;

namespace TORDABEX.Galaxy.Common.Configurations
{
    /// <summary>
    /// Reads of the panel's items' properties by their GalaxyItemPropertiesKeys name, handed on to
    /// the plug-in base's reads.
    /// </summary>
    public static class ItemExtensions
    {
        public static string GetProperty(this Item item, GalaxyItemPropertiesKeys key)
        {
            return ConfigurationExtensions.GetProperty(item, key.ToString());
        }

        public static string GetProperty(this Item item, GalaxyItemPropertiesKeys key, string defaultValue)
        {
            return ConfigurationExtensions.GetProperty(item, key.ToString(), defaultValue);
        }

        /// <summary>The enum value named by the property; its default when missing or not a name.</summary>
        public static TEnum GetProperty<TEnum>(this Item item, GalaxyItemPropertiesKeys key) where TEnum : struct
        {
            return ConfigurationExtensions.GetProperty<TEnum>(item, key.ToString());
        }
    }
}
