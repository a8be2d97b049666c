/*
 * Checks that the remote configuration service reads a PluginConfiguration from an XML file
 * already in the configs directory and writes it out as JSON. A configuration pushed through the
 * terminal service is then expected to be published on Changed, saved to the JSON file, read back
 * by the terminal and applied to the order model.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Plugin.App.Models;
using Plugin.Sdk.Services;
using Xunit;

namespace Plugin.App.Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public void Configuration_ComesFromTheOldXml_ThenPushedUpdatesAreSavedAndPublished()
        {
            var order = Till.Order(1);
            using var till = new Till(host =>
            {
                host.Orders.Add(order);
                Directory.CreateDirectory(host.ConfigsDirectory);
                // The XML is written inside the fill callback, before Attach and before the
                // container is built, so it is there when the configuration service first loads.
                using var file = File.Create(Path.Combine(host.ConfigsDirectory, "mcc_config.xml"));
                new XmlSerializer(typeof(PluginConfiguration)).Serialize(file, new PluginConfiguration { MinutesToChangeStatus = 25 });
            });
            var json = Path.Combine(till.Host.ConfigsDirectory, "mcc_config.json");
            var configuration = till.Get<RemoteConfigurationService<PluginConfiguration>>();
            Assert.Equal(25, configuration.Get().MinutesToChangeStatus);
            // The JSON file already holds 25 after the first Get, so the XML value was carried
            // over on load.
            Assert.Contains("\"MinutesToChangeStatus\": 25", File.ReadAllText(json));

            var published = new List<PluginConfiguration>();
            configuration.Changed.Subscribe(published.Add);
            var orders = till.StartOrders();
            // PushConfiguration calls every Action<PluginConfiguration> the plug-in subscribed on
            // the in-process terminal service.
            till.Terminal.PushConfiguration(new PluginConfiguration { MinutesToChangeStatus = 5, StepTimeTransferDelivery = 30 });

            Assert.Equal(5, Assert.Single(published).MinutesToChangeStatus);
            Assert.Contains("\"MinutesToChangeStatus\": 5", File.ReadAllText(json));
            Assert.Equal(5, till.Terminal.GetConfigurationValue<PluginConfiguration>().MinutesToChangeStatus);
            // The order model's StepTimeTransfer takes the 30 pushed as StepTimeTransferDelivery,
            // so pushed values reach orders that are already listed.
            Assert.Equal(30, orders.GetOrderModel(order.Id).StepTimeTransfer);
        }
    }
}
