using System.IO;
using Plugin.App.Models;
using Plugin.App.Services;
using Xunit;

namespace Plugin.App.Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public void Probe()
        {
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            var terminal = new TerminalService.Sdk.InProcessTerminalService();
            var info = new Plugin.Sdk.Models.GeneralTerminalInfo(folder);
            var cache = new LazyCache.CachingService();
            var old = new OldPluginConfigurationService(terminal, info, cache, null);
            var service = new PluginConfigurationService(old, terminal, info, cache, null);
            Assert.Equal(10, service.Get().MinutesToChangeStatus);
            Assert.True(File.Exists(Path.Combine(folder, "mcc_config.json")));
        }
    }
}
