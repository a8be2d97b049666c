/*
 * Confirms an order from its card. The confirm command records a ConfirmCard view. Completing the
 * accept animation is then expected to set the confirm time, move the unprinted item to Cooking
 * with a print time, keep the printed item's time, and remove the order from the list with a
 * Remove status event.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DynamicData;
using Plugin.App.Enums;
using Plugin.App.Wpf.ViewModel.Order;
using Resto.Front.Api.Data.Kitchen;
using Resto.Front.Api.Data.Orders;
using Xunit;

namespace Plugin.App.Tests
{
    public class ConfirmTests
    {
        [Fact]
        public async Task Confirm_ShowsTheAcceptanceCard_ThenConfirmsPrintsCookingItemsAndLeavesTheList()
        {
            var printedAt = DateTime.Now.AddMinutes(-5);
            var order = Till.Order(1);
            // Till.Order already put an unprinted New item at index 0, so this printed Ready item
            // sits at index 1.
            order.Items.Add(new OrderItem { Product = Till.Pizza, Price = 100, PrintTime = printedAt, Status = OrderItemStatus.Ready });
            using var till = new Till(host => host.Orders.Add(order));
            var orders = till.StartOrders();
            var list = orders.OrderListConnect().AsObservableCache();

            await till.Card(order).ConfirmOrderCommand.Execute();
            var acceptance = till.Views.Last();
            Assert.Equal(OrderViewState.ConfirmCard, acceptance.State);

            await new AcceptAnimationViewModel(orders, acceptance).CompletedCommand.Execute();

            Assert.NotNull(order.ConfirmTime);
            // Index 0, the unprinted New item, is expected to go to Cooking and get a print time,
            // while the printed item keeps printedAt exactly.
            Assert.Equal(OrderItemStatus.Cooking, order.Items[0].Status);
            Assert.NotNull(order.Items[0].PrintTime);
            Assert.Equal(printedAt, order.Items[1].PrintTime);
            Assert.Empty(list.Items);
            Assert.Contains(till.Statuses, s => s.EventType == OrderListEventType.Remove && s.OrderStatusInfo.OrderId == order.Id);
        }
    }
}
