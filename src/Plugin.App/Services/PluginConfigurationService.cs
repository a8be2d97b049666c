/*
 * Remote-backed configuration service for PluginConfiguration under a JSON file name. Whenever the
 * base needs a default, it takes the current value from the older XML-based service, so the older
 * service's stored values become the starting point.
 */
using LazyCache;
using Plugin.App.Models;
using Plugin.Sdk.Configs;
using Plugin.Sdk.Models;
using Plugin.Sdk.Services;
using Serilog;
using TerminalService.Sdk.Interfaces;

namespace Plugin.App.Services
{
    public class PluginConfigurationService : RemoteConfigurationService<PluginConfiguration>
    {
        private readonly ConfigurationService<PluginConfiguration> _oldConfigurationService;

        public PluginConfigurationService(
            ConfigurationService<PluginConfiguration> oldConfigurationService,
            ITerminalService terminalService,
            GeneralTerminalInfo generalTerminal,
            IAppCache appCache,
            ILogger logger) 
            : base(terminalService, generalTerminal, appCache, logger)
        {
            _oldConfigurationService = oldConfigurationService;
        }

        protected override PluginConfiguration GetDefaultConfig()
        {
            // Each call queries the older service again, so the default reflects whatever that
            // service holds at that moment.
            return _oldConfigurationService.Get();
        }

        protected override string ConfigFileName => "mcc_config.json";
    }
}
