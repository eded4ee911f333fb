using TORDABEX.Utils.Configuration;
using Xunit;

namespace TORDABEX.Tests.Utils
{
    public class AppSettingsFileTests
    {
        [Fact]
        public void ReadsValuesFromTheAssemblyConfigFileAndFallsBackToDefaults()
        {
            AppSettingsFile settings = AppSettingsFile.FromAssembly<AppSettingsFileTests>();

            Assert.Equal(2500, settings.MillisecondsToCheckConnection);
            Assert.Equal(5, settings.MaxAttemptsToCheckConnection);   // missing key
            Assert.False(settings.ShowMessagePanel);                   // "yes" is no bool
        }
    }
}
