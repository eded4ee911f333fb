/*
 * Reads typed settings from the appSettings section of a .config file and falls back to a default
 * for each setting. An instance can only be made through FromAssembly<T>, which fixes the assembly
 * whose configuration is read. Each property passes its key and default to a GetValue overload.
 * Every overload asks GetAssemblyConfig for the configuration, checks that the key exists, then
 * parses the value. A missing key and a value that fails to parse both return the default, so bad
 * text never surfaces as a parse error.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Reflection;

namespace TORDABEX.Utils.Configuration
{
    /// <summary>
    /// Esta clase abstrae la configuración del appsettings.
    /// </summary>
    public class AppSettingsFile
    {
        /// <summary>
        /// Assembly whose .config file GetAssemblyConfig opens. It is set once by the private
        /// constructor from FromAssembly&lt;T&gt;; a null value makes GetAssemblyConfig fall back
        /// to the running executable's configuration.
        /// </summary>
        private System.Reflection.Assembly _currentAssembly;
        /// <summary>
        /// This is the only way to get an instance, because the constructor is private. For
        /// example, FromAssembly&lt;AppSettingsFile&gt;() reads the configuration of the assembly
        /// that declares AppSettingsFile.
        /// </summary>
        public static AppSettingsFile FromAssembly<T>() {
            return new AppSettingsFile(typeof(T).Assembly);
        }
            private AppSettingsFile(Assembly assembly)
        {
            _currentAssembly = assembly;

        }
        public string MyFolder
        {
            // All trailing backslashes are trimmed and exactly one is added back, so D:\Data and
            // D:\Data\\ both become D:\Data\. The folder defaults below append names directly and
            // rely on that separator. An empty stored value becomes a lone backslash.
            get { return GetValue("myfolder", "C:\\TORDABEX\\Data\\").TrimEnd("\\".ToCharArray()) + "\\"; }
        }

        public bool LogInJavascript
        {
            get { return GetValue("LogInJavascript", false); }
        }

        public bool HideSelectCameraButton
        {
            get { return GetValue("HideSelectCameraButton", false); }
        }

        public string DefaultAuthenticationType
        {
            get { return GetValue("DefaultAuthenticationType", "Basic"); }
        }

        public string RecordingFolder
        {
            // The default is rebuilt from MyFolder on every read, for example D:\Data\Vids. A
            // stored value is returned exactly as written, with no trailing-backslash handling.
            get { return GetValue("RecordingFolder", MyFolder + "Vids"); }
        }

        public double SecondsBeforeRequestedMomment
        {
            // Because -60 is an int literal, the int overload is the one called and its result is
            // widened to double. A stored value must therefore be a whole number: -30.5 fails
            // int.TryParse and yields -60.
            get { return GetValue("SecondsBeforeRequestedMomment", -60); }
        }

        public int? PlaybackCompression
        {
            // With a null default, a missing key, or text that isn't a whole number within int
            // range, yields null instead of a number.
            get { return GetNullableIntValue("PlaybackCompression", null); }
        }

        public uint? PlaybackFPS
        {
            // uint.TryParse rejects negative text, so a value such as -5 gives null, just as a
            // missing key does.
            get { return GetNullableUintValue("PlaybackFPS", null); }
        }

        public int DevMode_InitializationWaitTimeOutPerGateway
        {
            get { return GetValue("DevMode_InitializationWaitTimeOutPerGateway", 1000); }
        }

        public bool TryToTakePhotoAgainIfFirstAttemptFails
        {
            get { return GetValue("TryToTakePhotoAgainIfFirstAttemptFails", false); }
        }

        public string SobjectFolder
        {
            get { return GetValue("SobjectFolder", MyFolder + "Sobject"); }
        }

        public bool HasToSerializeVideoToAMS
        {
            get { return GetValue("HasToSerializeVideoToAMS", false); }
        }

        public bool UseComponentIntegration
        {
            get { return GetValue("UseComponentIntegration", true); }
        }

        public int MillisecondsToCheckConnection
        {
            get { return GetValue("MillisecondsToCheckConnection", 5000); }
        }

        public int MaxAttemptsToCheckConnection
        {
            get { return GetValue("MaxAttemptsToCheckConnection", 5); }
        }

        public bool ShowMessagePanel
        {
            get { return GetValue("ShowMessagePanel", false); }
        }

        public string NVRSN_ConfigurationPath
        {
            get { return GetValue("NVRSN_ConfigurationPath", MyFolder + "Config"); }
        }

        #region Métodos para obtener los valores del Appsettings

        /// <summary>
        /// bool.TryParse accepts only true or false, ignoring case and surrounding whitespace, so
        /// text such as 1 or yes returns defaultValue. Every overload calls GetAssemblyConfig
        /// twice, once for the key check and once to read the value.
        /// </summary>
        public bool GetValue(string key, bool defaultValue)
        {
            if (GetAssemblyConfig().AppSettings.Settings.AllKeys.Contains(key))
            {
                bool value;

                if (bool.TryParse(GetAssemblyConfig().AppSettings.Settings[key].Value, out value))
                    return value;
                else
                    return defaultValue;
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// The stored text is returned unchanged, including an empty string, so an empty entry
        /// overrides the default instead of falling back to it.
        /// </summary>
        public string GetValue(string key, string defaultValue)
        {
            if (GetAssemblyConfig().AppSettings.Settings.AllKeys.Contains(key))
            {
                return GetAssemblyConfig().AppSettings.Settings[key].Value;
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// double.TryParse uses the current culture's number format, so the decimal separator
        /// expected in the file depends on the machine's culture.
        /// </summary>
        public double GetValue(string key, double defaultValue)
        {
            if (GetAssemblyConfig().AppSettings.Settings.AllKeys.Contains(key))
            {
                double value;

                if (double.TryParse(GetAssemblyConfig().AppSettings.Settings[key].Value, out value))
                    return value;
                else
                    return defaultValue;
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Out-of-range text such as 3000000000 fails int.TryParse and returns defaultValue, as
        /// does a decimal such as 2.5.
        /// </summary>
        public int GetValue(string key, int defaultValue)
        {
            if (GetAssemblyConfig().AppSettings.Settings.AllKeys.Contains(key))
            {
                int value;

                if (int.TryParse(GetAssemblyConfig().AppSettings.Settings[key].Value, out value))
                    return value;
                else
                    return defaultValue;
            }
            else
            {
                return defaultValue;
            }
        }

        public int? GetNullableIntValue(string key, int? defaultValue)
        {
            if (GetAssemblyConfig().AppSettings.Settings.AllKeys.Contains(key))
            {
                int value;

                if (int.TryParse(GetAssemblyConfig().AppSettings.Settings[key].Value, out value))
                    return value;
                else
                    return defaultValue;
            }
            else
            {
                return defaultValue;
            }
        }

        public uint? GetNullableUintValue(string key, uint? defaultValue)
        {
            if (GetAssemblyConfig().AppSettings.Settings.AllKeys.Contains(key))
            {
                uint value;

                if (uint.TryParse(GetAssemblyConfig().AppSettings.Settings[key].Value, out value))
                    return value;
                else
                    return defaultValue;
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// The source is chosen in order. Under a host whose app-domain name contains W3SVC, it is
        /// the domain's own configuration file, opened through a file map. Otherwise it is the
        /// .config file next to _currentAssembly's location. Failing that, it is the running
        /// executable's configuration.
        /// </summary>
        public System.Configuration.Configuration GetAssemblyConfig()
        {
            // Si esto se ejecuta en un entorno IIS es necesario seleccionar el fichero de configuración del 
            // ejecutable porque la assembly siempre será TORDABEX.Utils y la configuración completa se habrá quedado
            // en el Web.config
            if (AppDomain.CurrentDomain.FriendlyName.Contains("W3SVC"))
            {
                string hostConfigFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
                return System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = hostConfigFile }, ConfigurationUserLevel.None);
            }
            else if (_currentAssembly != null)
                return System.Configuration.ConfigurationManager.OpenExeConfiguration(_currentAssembly.Location);
            else
                return System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
        }

        #endregion
    }
}
