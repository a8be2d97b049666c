/*
 * Checks the order card view model against its order and the configuration that Configure saves.
 * It covers the values the card copies, the status it derives from open time and delivery date,
 * the status panel's counters, and the time-transfer commands that shift the expected delivery
 * time.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Plugin.App.Enums;
using Plugin.App.Models;
using Plugin.App.Wpf.ViewModel.Widget;
using Plugin.Sdk.Services;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Xunit;

namespace Plugin.App.Tests
{
    public class OrderCardTests
    {
        /// <summary>
        /// Saved before StartOrders and before any card, so cards read these values: 10 minutes to
        /// the status change, a 15-minute delivery step, a 20-minute preorder step, and the source
        /// names matched to pictures.
        /// </summary>
        private static void Configure(Till till) => till.Get<RemoteConfigurationService<PluginConfiguration>>().Save(new PluginConfiguration
        {
            MinutesToChangeStatus = 10,
            StepTimeTransferDelivery = 15,
            StepTimeTransferPreorder = 20,
            YandexEatSource = "yandex eda",
            OwnDeliverySource = "Сайт"
        });

        [Fact]
        public async Task Card_TakesEverythingFromTheOrder()
        {
            var order = Till.Order(7);
            order.Zone = "Центр";
            order.Comment = "Домофон";
            order.MarketingSource = new MarketingSource { Name = "Yandex Eda" };
            order.OrderServiceType = OrderServiceTypes.DeliveryByClient;
            ((OrderItem)order.Items[0]).AssignedModifiers.Add(new OrderModifierItem { Product = new Product { Name = "Сыр" }, Amount = 1 });
            order.Items.Add(new OrderItem { Product = Till.Pizza, Price = 300, Deleted = true });
            order.Payments.Add(new PaymentItem { IsProcessedExternally = true, Type = new PaymentType { Name = "Online" } });
            using var till = new Till(host => host.Orders.Add(order));
            Configure(till);
            till.StartOrders();

            var card = till.Card(order);

            // 500 is the first item alone; the deleted 300 item is left out of the sum.
            Assert.Equal(500, card.OrderSum);
            // An externally processed payment makes the order count as paid.
            Assert.True(card.IsPaymentOrder);
            Assert.Equal(OrderServiceTypes.DeliveryByClient, card.DeliveryType);
            // The order's marketing source differs from the configured name only in letter case
            // and still gets that picture.
            Assert.EndsWith("YandexEat.svg", card.DeliverySource.AbsolutePath);
            Assert.Equal(("Центр", "Домофон", 7), (card.DeliveryZone, card.Comment, card.OrderNumber));
            Assert.Equal(order.DeliveryDate, card.ExpectedDeliverTime);
            // The deleted item is not a dish on the card, and the one modifier's name shows as
            // Modifications.
            Assert.Equal("Сыр", Assert.Single(card.DishList).Modifications);
            Assert.Equal(DeliveryOrderStatus.New, card.Status);

            // This DeliveryByClient order moves by the 20-minute preorder step, not the 15 minutes
            // the default order in TimeShift gets.
            await card.AddTimeTransferCommand.Execute();
            Assert.Equal(TimeSpan.FromMinutes(20), card.TimeTransfer);
        }

        [Fact]
        public void Status_GoesNewPendingOverdue_AndThePanelCountsEach()
        {
            var fresh = Till.Order(1);
            var pending = Till.Order(2);
            // Opened 11 minutes ago, past the 10 of MinutesToChangeStatus, so the card shows
            // Pending.
            pending.OpenTime = DateTime.Now.AddMinutes(-11);
            var overdue = Till.Order(3);
            // A delivery date already passed makes the card Overdue.
            overdue.DeliveryDate = DateTime.Now.AddMinutes(-1);
            using var till = new Till(host => host.Orders.AddRange(new[] { fresh, pending, overdue }));
            Configure(till);
            till.StartOrders();
            // Built before the cards are activated, so it counts each card as it activates.
            var panel = new StatusPanelViewModel();

            var cards = new[] { till.Card(fresh), till.Card(pending), till.Card(overdue) };
            // Status and panel counts are checked only after activation.
            foreach (var card in cards)
                card.Activator.Activate();

            Assert.Equal(new[] { DeliveryOrderStatus.New, DeliveryOrderStatus.Pending, DeliveryOrderStatus.Overdue }, Array.ConvertAll(cards, c => c.Status));
            Assert.Equal((3, 1, 1, 1), (panel.CountOrders, panel.CountNewOrders, panel.CountPendingOrders, panel.CountOverdueOrders));

            // Disposing the overdue card removes it from the panel: 3 orders become 2, and 1
            // overdue becomes 0.
            cards[2].Dispose();
            Assert.Equal((2, 0), (panel.CountOrders, panel.CountOverdueOrders));
        }

        [Fact]
        public async Task TimeShift_MovesTheExpectedTimeByTheStep_AndBackDownToNone()
        {
            var order = Till.Order(1);
            using var till = new Till(host => host.Orders.Add(order));
            Configure(till);
            till.StartOrders();
            var card = till.Card(order);
            // With no transfer yet, remove is disabled.
            Assert.False(await card.RemoveTimeTransferCommand.CanExecute.FirstAsync());

            await card.AddTimeTransferCommand.Execute();
            await card.AddTimeTransferCommand.Execute();
            // Two steps of 15 minutes make 30, added onto the delivery date.
            Assert.Equal(TimeSpan.FromMinutes(30), card.TimeTransfer);
            Assert.Equal(order.DeliveryDate.AddMinutes(30), card.ExpectedDeliverTime);

            // Two removals bring the transfer back to zero, which disables remove again.
            await card.RemoveTimeTransferCommand.Execute();
            await card.RemoveTimeTransferCommand.Execute();
            Assert.Equal(order.DeliveryDate, card.ExpectedDeliverTime);
            Assert.False(await card.RemoveTimeTransferCommand.CanExecute.FirstAsync());
        }
    }
}
