/*
 * Stores PluginConfiguration through the SDK ConfigurationService base under an XML file name, and
 * PluginConfigurationService takes its defaults from this service's Get. The constructor registers
 * Save and Get with the terminal service, so building an instance is enough to receive
 * configuration updates and value requests.
 */
using System;
using LazyCache;
using Plugin.App.Models;
using Plugin.Sdk.Configs;
using Plugin.Sdk.Models;
using Plugin.Sdk.Services;
using Serilog;
using TerminalService.Sdk.Interfaces;

namespace Plugin.App.Services
{
    [Obsolete("старый конфигуратор, используется для переезда со старого конфига")]
    public class OldPluginConfigurationService : ConfigurationService<PluginConfiguration>
    {
        public OldPluginConfigurationService(
            ITerminalService terminalService,
            GeneralTerminalInfo generalTerminalInfo,
            IAppCache appCache,
            ILogger logger) 
            : base(generalTerminalInfo, appCache, logger)
        {
            terminalService.SubscribeUpdateConfiguration<PluginConfiguration>(Save);
            terminalService.SubscribeUpdateConfigurationValue(Get, Save);
        }

        /// <summary>
        /// These defaults differ from the property initializers: sound notification is on, and all
        /// four source strings are empty rather than null.
        /// </summary>
        protected override PluginConfiguration GetDefaultConfig()
        {
            return new PluginConfiguration
            {
                MinutesToChangeStatus = 10,
                StepTimeTransferDelivery = 15,
                StepTimeTransferPreorder = 15,
                OtherSource = String.Empty,
                DeliveryClubSource = String.Empty,
                OwnDeliverySource = String.Empty,
                YandexEatSource = String.Empty,
                IsEnableSoundNotification = true,
                IsDebug = false,
                IsUsagePlugin = true
            };
        }

        protected override string ConfigFileName => "mcc_config.xml";
    }
}
