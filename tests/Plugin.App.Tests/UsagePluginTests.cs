/*
 * Checks that pushing the usage flag through the terminal fills a cache of the seeded orders and
 * then empties it again.
 */
using DynamicData;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.Sdk.Services;
using Xunit;

namespace Plugin.App.Tests
{
    public class UsagePluginTests
    {
        [Fact]
        public void IsUsagePlugin_ChangedRemotely_StartsAndStopsTheOrderList()
        {
            using var till = new Till(host => host.Orders.AddRange(new[] { Till.Order(1), Till.Order(2), Till.Order(3) }));
            var configuration = till.Get<RemoteConfigurationService<PluginConfiguration>>();
            // Saving the flag as off first gives the empty-list assertion below a known starting
            // state.
            configuration.Save(new PluginConfiguration { IsUsagePlugin = false });
            var list = till.Get<IOrderService>().OrderListConnect().AsObservableCache();
            till.Get<IWidgetService>().Start();
            Assert.Empty(list.Items);

            till.Terminal.PushConfiguration(new PluginConfiguration { IsUsagePlugin = true });
            // The expected count of three matches the three orders seeded when the till is
            // constructed.
            Till.Eventually(() => list.Count == 3);

            till.Terminal.PushConfiguration(new PluginConfiguration { IsUsagePlugin = false });
            // Turning the flag back off must remove every cached order, not only stop new ones
            // arriving.
            Till.Eventually(() => list.Count == 0);
        }
    }
}
