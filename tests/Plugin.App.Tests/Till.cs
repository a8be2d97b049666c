/*
 * Sets up, for each test, an in-memory FrontHost and registers it with Splat's locator. It then
 * builds the plug-in's container, so resolved services work on that host. The static
 * RxPluginEventHelper subjects connect the pieces: ViewIsOrderChanged switches the order list on
 * and off, and ChangeOrderView and ChangeOrderStatusEvent are copied into Views and Statuses. The
 * host is filled and attached before the container is built. Disposal switches the list off,
 * unsubscribes, disposes the container and deletes the temporary configs directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Threading;
using Autofac;
using Plugin.App.Enums;
using Plugin.App.Helpers;
using Plugin.App.Interfaces;
using Plugin.App.Models;
using Plugin.App.Wpf.ViewModel.Order;
using Resto.Front.Api;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Kitchen;
using Resto.Front.Api.Data.Orders;
using Splat;
using TerminalService.Sdk;
using TerminalService.Sdk.Interfaces;
using Xunit;

// RxPluginEventHelper's subjects and PluginContext are static: one test at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Plugin.App.Tests
{
    /// <summary>
    /// The in-memory host, filled by the test, and the plug-in's services joined by the plug-in's own container.
    /// It records the views the cards navigate to and the statuses told to the status panel.
    /// </summary>
    internal sealed class Till : IDisposable
    {
        /// <summary>
        /// Added to every host's products and shared statically, so tests compare the same
        /// instance.
        /// </summary>
        public static readonly Product Pizza = new Product { Name = "Пицца", MeasuringUnit = "шт" };

        private readonly List<IDisposable> _subscriptions = new List<IDisposable>();

        public Till(Action<FrontHost> fill = null)
        {
            // Each till starts with the order list switched off, whatever the previous test left
            // in the static subject.
            RxPluginEventHelper.ViewIsOrderChanged.OnNext(false);
            // A random temp folder per till keeps configuration files from carrying over between
            // tests.
            Host = new FrontHost { ConfigsDirectory = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) };
            Host.Products.Add(Pizza);
            // fill runs before Attach, so the test's orders, causes and files are in place first.
            fill?.Invoke(Host);
            Host.Attach();
            // Registered before BuildContainer, so the container's services get this host.
            Locator.CurrentMutable.RegisterConstant<IPluginIntegrationService>(Host);
            Container = MiniCallCenterPlugin.BuildContainer();
            // Subscribed after the container is built; only events from then on are recorded.
            _subscriptions.Add(RxPluginEventHelper.ChangeOrderView.Subscribe(Views.Add));
            _subscriptions.Add(RxPluginEventHelper.ChangeOrderStatusEvent.Subscribe(Statuses.Add));
        }

        public FrontHost Host { get; }

        public IContainer Container { get; }

        public List<EntityPluginViewEvent<IDeliveryOrder>> Views { get; } = new List<EntityPluginViewEvent<IDeliveryOrder>>();

        public List<EntityOrderListEvent> Statuses { get; } = new List<EntityOrderListEvent>();

        public T Get<T>() => Container.Resolve<T>();

        /// <summary>
        /// The cast holds only while the container resolves ITerminalService to the in-process
        /// service.
        /// </summary>
        public InProcessTerminalService Terminal => (InProcessTerminalService)Get<ITerminalService>();

        /// <summary>Starts the order list, as the widget service does while the plug-in is in use.</summary>
        public IOrderService StartOrders()
        {
            var orders = Get<IOrderService>();
            // Switching the view to orders on is what starts the order list.
            RxPluginEventHelper.ViewIsOrderChanged.OnNext(true);
            return orders;
        }

        /// <summary>
        /// The configuration is read once, when the card is built, and the card gets the current
        /// thread's dispatcher.
        /// </summary>
        public OrderViewModel Card(IDeliveryOrder order) =>
            new OrderViewModel(Get<ILogger>(), Get<IOrderService>(), Get<ICauseService>(), View(order, OrderViewState.Order),
                Get<Plugin.Sdk.Services.RemoteConfigurationService<PluginConfiguration>>().Get(), Dispatcher.CurrentDispatcher);

        public static EntityPluginViewEvent<IDeliveryOrder> View(IDeliveryOrder order, OrderViewState state, DeliveryCancelCauseDto cause = null) =>
            new EntityPluginViewEvent<IDeliveryOrder>(order, state, cause, 0);

        /// <summary>
        /// Every order starts with one Pizza item priced 500 at index 0, which tests rely on when
        /// they add more items.
        /// </summary>
        public static DeliveryOrder Order(int number, OrderStatus status = OrderStatus.New, OrderItemStatus itemStatus = OrderItemStatus.New)
        {
            var order = new DeliveryOrder { Number = number, Status = status };
            order.Items.Add(new OrderItem { Product = Pizza, Price = 500, Status = itemStatus });
            return order;
        }

        /// <summary>
        /// Polls up to 50 times, 100 ms apart, for about 5 seconds, then asserts once more so a
        /// timeout fails the test.
        /// </summary>
        public static void Eventually(Func<bool> condition)
        {
            for (var i = 0; i < 50 && !condition(); i++)
                Thread.Sleep(100);
            Assert.True(condition());
        }

        public void Dispose()
        {
            // Switches the list off before unsubscribing and disposing the container.
            RxPluginEventHelper.ViewIsOrderChanged.OnNext(false);
            _subscriptions.ForEach(s => s.Dispose());
            Container.Dispose();
            // The directory exists only if something wrote configuration files.
            if (Directory.Exists(Host.ConfigsDirectory))
                Directory.Delete(Host.ConfigsDirectory, true);
        }
    }
}
