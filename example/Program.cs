/*
 * Runs the plug-in against an in-memory host as a console check. The host has to be filled and
 * attached before the plug-in is constructed, because the plug-in's constructor and its container
 * read PluginContext. The third order is inserted only after construction, so it reaches the host
 * while the plug-in is running. The program then prints the orders, menu buttons, configuration
 * files, stop list and error messages, disposes the plug-in and prints the menu count again.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Plugin.App;
using Resto.Front.Api;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Orders;

namespace Example
{
    /// <summary>
    /// Does iikoFront's part and no more: fills the in-memory host, sets PluginContext, creates the plug-in as iikoFront
    /// does, inserts one more delivery order, prints what the host then holds and disposes the plug-in.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            var pizza = new Product { Name = "Пицца Маргарита", MeasuringUnit = "шт" };
            var host = new FrontHost { ConfigsDirectory = Path.Combine(Path.GetTempPath(), "mcc-example") };
            host.Products.Add(pizza);
            host.CancelCauses.Add(new DeliveryCancelCause { Name = "Клиент отказался" });
            host.RemovalTypes.Add(new RemovalType { Name = "Без списания", WriteoffType = WriteoffType.NoWriteoff });
            host.Orders.Add(NewOrder(1, pizza));
            host.Orders.Add(NewOrder(2, pizza));
            // Attach has to come before the plug-in is created, because MiniCallCenterPlugin's
            // constructor and BuildContainer read PluginContext.Operations and
            // PluginContext.Integration at once.
            host.Attach();

            MiniCallCenterPlugin plugin = null;
            try
            {
                plugin = new MiniCallCenterPlugin();
                Console.WriteLine("The plug-in has started.");
            }
            catch (Exception e) when (Type.GetType("Mono.Runtime") != null)
            {
                // The filter catches only when the Mono runtime type exists, so on .NET any
                // exception from the constructor ends the program. Under Mono, plugin stays null
                // and the Dispose at the end is skipped through ?..
                Console.WriteLine($"Under Mono the plug-in's WPF part cannot load ({e.GetType().Name}); what ran before it is below.");
            }

            host.InsertOrder(NewOrder(3, pizza));
            Thread.Sleep(1000);

            Console.WriteLine("The host holds:");
            foreach (var order in host.Orders)
                Console.WriteLine($"  order #{order.Number}: {order.Status}, {order.ResultSum:0.00}, due {order.DeliveryDate:HH:mm}, confirmed: {order.ConfirmTime?.ToString("HH:mm") ?? "no"}");
            Console.WriteLine($"  plug-ins menu: {string.Join(", ", host.MenuButtons.Keys)}");
            Console.WriteLine($"  configuration files: {string.Join(", ", Directory.GetFiles(host.ConfigsDirectory).Select(Path.GetFileName))}");
            Console.WriteLine($"  stop list: {host.StopList.Count} products; error messages: {host.ErrorMessages.Count}");

            plugin?.Dispose();
            Console.WriteLine($"Disposed; plug-ins menu: {host.MenuButtons.Count} buttons.");
        }

        private static DeliveryOrder NewOrder(int number, Product product)
        {
            // Due times are staggered by number: order 1 is due in 30 minutes, order 2 in 60 and
            // order 3 in 90, each with one item priced 550.
            var order = new DeliveryOrder { Number = number, Zone = "Центр", DeliveryDate = DateTime.Now.AddMinutes(30 * number) };
            order.Items.Add(new OrderItem { Product = product, Price = 550 });
            return order;
        }
    }
}
