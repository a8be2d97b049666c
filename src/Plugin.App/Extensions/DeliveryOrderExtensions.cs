/*
 * Helpers that turn an iikoFront IDeliveryOrder into the widget's OrderModel. They derive the
 * status from the creation and expected times and pick a source icon by comparing the marketing
 * source name with the configured source names. They also list unprinted items and write a debug
 * dump of an order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using Plugin.App.Enums;
using Plugin.App.Mappers;
using Plugin.App.Models;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;

namespace Plugin.App.Extensions
{
    public static class DeliveryOrderExtensions
    {
        /// <summary>
        /// If the assembly directory is null, the path starts with App relative to the current
        /// directory.
        /// </summary>
        private static readonly string IconsPath = Path.Combine(
            Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty, "App", "Wpf", "Resources", "Icons");

        /// <summary>
        /// Позиции заказа, ещё не отправленные на печать
        /// </summary>
        public static List<IOrderRootItem> GetOrderCookingItems(this IDeliveryOrder order) =>
            order.Items.Where(item => item.PrintTime is null).ToList();

        public static void PrintDetailOrder(this IDeliveryOrder order, bool isDebug, ILogger logger)
        {
            // Logs nothing unless debug is on.
            if (!isDebug)
                return;

            // {@0} makes Serilog destructure the tuple, including the per-item tuples.
            logger?.Information("Order detail:\r\n{@0}",
                (order.Number, order.Id, order.Status, order.ResultSum, order.DeliveryDate, order.Comment,
                    items: order.Items.Select(i => (i.Product?.Name, i.Amount, i.Status, i.PrintTime)).ToArray()));
        }

        /// <summary>
        /// Статус заказа: новый, после MinutesToChangeStatus минут с создания - ожидающий, после ожидаемого времени - просроченный
        /// </summary>
        public static DeliveryOrderStatus GetStatus(this OrderModel order, int minutesToChangeStatus)
        {
            // Example: created 12:00, 15 minutes to change, expected 12:45. At 12:10 the status is
            // New, from 12:15 it is Pending, at 12:45 it is still Pending, and after 12:45 it is
            // Overdue. Overdue is checked first, so it wins even before the pending threshold.
            var now = DateTime.Now;
            if (now > order.ExpectedDeliverTime)
                return DeliveryOrderStatus.Overdue;

            return now >= order.CreateTimeOrder.AddMinutes(minutesToChangeStatus)
                ? DeliveryOrderStatus.Pending
                : DeliveryOrderStatus.New;
        }

        public static OrderModel CastToOrderWidget(this IDeliveryOrder order, PluginConfiguration configuration)
        {
            var source = order.MarketingSource?.Name;
            // An order with no payments is unpaid; otherwise one processed or externally processed
            // payment is enough. Courier delivery uses the delivery step and every other service
            // type uses the preorder step. Deleted items are left out of the dishes. Duration is
            // copied as given and is recomputed each second by OrderViewModel.
            var model = new OrderModel
            {
                OrderId = order.Id,
                OrderNumber = order.Number,
                OrderSum = order.ResultSum,
                IsPaymentOrder = order.Payments.Any(p => p.Status == PaymentStatus.Processed || p.IsProcessedExternally),
                DeliveryType = order.OrderServiceType,
                DeliverySource = GetSourceIcon(source, configuration),
                IsOwnDelivery = IsSource(source, configuration.OwnDeliverySource),
                CreateTimeOrder = order.OpenTime,
                DeliveryZone = order.Zone,
                Comment = order.Comment,
                ExpectedDeliverTime = order.DeliveryDate,
                Duration = order.Duration,
                StepTimeTransfer = order.OrderServiceType == OrderServiceTypes.DeliveryByCourier
                    ? configuration.StepTimeTransferDelivery
                    : configuration.StepTimeTransferPreorder,
                DishList = new ObservableCollection<OrderDishDto>(order.Items.Where(i => !i.Deleted).Select(i => i.ToOrderDish()))
            };
            // Set after the initializer because GetStatus reads the model's CreateTimeOrder and
            // ExpectedDeliverTime.
            model.Status = model.GetStatus(configuration.MinutesToChangeStatus);
            return model;
        }

        /// <summary>
        /// A blank configured name never matches, and neither does a null source. Both sides are
        /// trimmed and case is ignored, so " yandex " matches "Yandex".
        /// </summary>
        private static bool IsSource(string source, string configuredSource) =>
            !string.IsNullOrWhiteSpace(configuredSource) &&
            string.Equals(source?.Trim(), configuredSource.Trim(), StringComparison.CurrentCultureIgnoreCase);

        private static Uri GetSourceIcon(string source, PluginConfiguration configuration)
        {
            // The first match wins, in this order, so a name configured for two sources gets the
            // earlier icon. No match gives a null Uri.
            var icon = IsSource(source, configuration.YandexEatSource) ? "YandexEat.svg"
                : IsSource(source, configuration.DeliveryClubSource) ? "DeliveryClub.svg"
                : IsSource(source, configuration.OwnDeliverySource) ? "OwnDelivery.svg"
                : IsSource(source, configuration.OtherSource) ? "Other.svg"
                : null;
            return icon is null ? null : new Uri(Path.Combine(IconsPath, icon));
        }
    }
}
